<%@ Control Language="C#" Inherits="Example.Example" %>
<h1><asp:Label ID="Label_Title" runat="server" /></h1>
