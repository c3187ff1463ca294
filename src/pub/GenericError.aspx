<%@ Page Language="C#" Inherits="cz.belletix.isor.Frame.GenericError" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>Chyba</title></head>
<body>
  <form id="Form1" runat="server">
    <p><%= GetString("GenericError_Msg") %></p>
    <asp:HyperLink ID="HyperLink_OK" runat="server"><asp:Image ID="Image_OK" runat="server" AlternateText="OK" /></asp:HyperLink>
    <asp:HyperLink ID="HyperLink_Info" runat="server"><asp:Image ID="Image_Info" runat="server" AlternateText="Info" /></asp:HyperLink>
  </form>
</body></html>
