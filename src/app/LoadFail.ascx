<%@ Control Language="C#" Inherits="cz.belletix.isor.Frame.LoadFail" AutoEventWireup="false" %>
<p class="loadfail"><%= GetString("LoadFail_Msg") %> <asp:Label ID="Label_Msg" runat="server" /></p>
