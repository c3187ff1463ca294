<%@ Page Language="C#" Inherits="cz.belletix.isor.Frame.WebFormLogin2" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>Přihlášení</title></head>
<body class="<%= PageTheme() %>">
  <form id="Login" runat="server">
    <label>Uživatel <input type="text" id="EditUserName" runat="server" /></label>
    <asp:RequiredFieldValidator ID="ValidatorUserName" runat="server" ControlToValidate="EditUserName" Display="None" />
    <label>Heslo <input type="password" id="EditPassword" runat="server" /></label>
    <asp:RequiredFieldValidator ID="ValidatorPassword" runat="server" ControlToValidate="EditPassword" Display="None" />
    <asp:ImageButton ID="ButtonLogin" runat="server" AlternateText="Přihlásit" ImageUrl="../images/b_OK.gif" OnClick="ButtonLogin_Click" />
    <asp:ValidationSummary ID="ValidationSummary" runat="server" />
  </form>
</body></html>
