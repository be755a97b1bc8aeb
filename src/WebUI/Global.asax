<%@ Application Codebehind="Global.asax.cs" Inherits="WebUI.MvcApplication" Language="C#" %>
