// The client functions the frame's code calls.
function f_wait() {
  var noWait = document.querySelector("input[id$='hiddenNoWait']");
  if (!noWait || noWait.value !== "1") document.body.style.cursor = "wait";
}

function f_scrollField() {
  return document.querySelector("input[id$='__SAVESCROLLY']");
}

function restoreScroll() {
  var field = f_scrollField();
  if (field) window.scrollTo(0, parseInt(field.value, 10) || 0);
}

function f_submit() {
  var field = f_scrollField();
  if (field) field.value = window.pageYOffset || document.documentElement.scrollTop || 0;
  return true;
}
