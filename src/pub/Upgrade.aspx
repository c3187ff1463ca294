<%@ Page Language="C#" Inherits="cz.belletix.isor.Frame.Upgrade" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title><%= GetString("Upgrade_Title") %></title></head>
<body>
  <form runat="server">
    <h1><%= GetString("Upgrade_Title") %></h1>
    <p><%= GetString("Upgrade_Reason") %></p>
    <asp:Table ID="Table_Reason" runat="server" />
    <p><%= GetString("Upgrade_ValidFrom") %> <asp:TextBox ID="TextBox_ValidFrom" runat="server" ReadOnly="true" /></p>
    <p><%= GetString("Upgrade_ValidTo") %> <asp:TextBox ID="TextBox_ValidTo" runat="server" ReadOnly="true" /></p>
    <p><%= GetString("Upgrade_SettedBy") %> <asp:TextBox ID="TextBox_SettedBy" runat="server" ReadOnly="true" /></p>
  </form>
</body></html>
