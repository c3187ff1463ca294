<%@ Page Language="C#" Inherits="cz.belletix.isor.Frame.WebFormLoginAut" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>Automatické přihlášení</title></head>
<body><form id="Login" runat="server"></form></body></html>
