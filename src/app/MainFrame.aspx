<%@ Page Language="C#" MasterPageFile="~/app/MainPage.Master" Inherits="cz.belletix.isor.Frame.MainFrame" AutoEventWireup="false" %>
<asp:Content ContentPlaceHolderID="c" runat="server"><div id="Div_Frame" runat="server"></div></asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder_Scroll" runat="server"><div id="Div_Scroll" runat="server"></div></asp:Content>
