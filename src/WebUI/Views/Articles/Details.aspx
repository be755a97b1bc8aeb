<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Article>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server"><%: Model.Title %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2><%: Model.Title %></h2>
<p><%: Model.PostUserName %> <%: Model.PostTime %> 点击：<%: Model.Clicks %></p>
<div><%= Model.Body %></div>
<p>标签：<%: string.Join(",", Model.Tags.Select(t => t.Name).ToArray()) %></p>
</asp:Content>
