<%@ Control Language="C#" Inherits="cz.belletix.isor.Frame.AccessDenied" %>
<p class="accessdenied"><%= GetString("AccessDenied_Msg") %></p>
<asp:HyperLink ID="HyperLink_Back" runat="server" />
