<%@ Page Language="C#" Inherits="cz.belletix.isor.Frame.Logout" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>Odhlášení</title></head>
<body><p>Byli jste odhlášeni.</p><p><a href="MainFrame.aspx">Přihlásit znovu</a></p></body></html>
