<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Authority>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑权限</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>编辑权限</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { %>
<%= Html.Hidden("Id", Model == null ? 0 : Model.Id) %>
<p>名称：<%= Html.TextBox("Name") %></p>
<p>文章分类：<%= Html.DropDownList("ArticleCategoryId", "(无)") %></p>
<p>部门：<%= Html.DropDownList("DepartmentId", "(无)") %></p>
<input type="submit" value="保存" />
<% } %>
</asp:Content>
