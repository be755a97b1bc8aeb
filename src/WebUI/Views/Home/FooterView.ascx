<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<string>" %>
<p>公安民警健康体检门户　访问人次：<%: Model %></p>
