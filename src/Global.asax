<%@ Application Language="C#" Inherits="cz.belletix.isor.Frame.Global" %>
