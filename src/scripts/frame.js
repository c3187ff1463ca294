// The client functions the frame's code calls.
function f_field(idEnd) {
  return document.querySelector("[id$='" + idEnd + "']");
}

function f_now() {
  var d = new Date();
  return [d.getFullYear(), d.getMonth() + 1, d.getDate(), d.getHours(), d.getMinutes(), d.getSeconds()].join("/");
}

function f_wait() {
  var noWait = f_field("hiddenNoWait");
  if (!noWait || noWait.value !== "1") document.body.style.cursor = "wait";
}

function restoreScroll() {
  var field = f_field("__SAVESCROLLY");
  if (field) window.scrollTo(0, parseInt(field.value, 10) || 0);
}

// On submit: the scroll position, and for performance logging the client's time and the sender.
function f_submit() {
  var scroll = f_field("__SAVESCROLLY"), time = f_field("Performance_ClientTime"), sender = f_field("Performance_SubmitSender");
  if (scroll) scroll.value = window.pageYOffset || document.documentElement.scrollTop || 0;
  if (time) time.value = f_now();
  if (sender && document.activeElement) sender.value = document.activeElement.id;
  return true;
}

// Once a logged page has loaded, the client's time goes to ClientTimeLogService.
window.addEventListener("load", function () {
  var logging = f_field("Performance_Logging"), id = f_field("Performance_IdLog");
  if (logging && logging.checked && id && id.value) {
    var request = new XMLHttpRequest();
    request.open("GET", "../ClientTimeLogService.ashx?id=" + id.value + "&ClientTime=" + f_now());
    request.send();
  }
});
