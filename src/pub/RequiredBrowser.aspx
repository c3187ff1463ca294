<%@ Page Language="C#" Inherits="cz.belletix.isor.Frame.RequiredBrowser" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>Nepodporovaný prohlížeč</title></head>
<body><asp:Label ID="Msg" runat="server" /></body></html>
