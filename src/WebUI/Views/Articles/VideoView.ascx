<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<string>" %>
<% if (!string.IsNullOrEmpty(Model)) { %><embed src="<%: Model %>" /><% } %>
