<%@ Control Language="C#" %>
<input type="hidden" id="__SAVESCROLLY" runat="server" />
