<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ArticleCategory>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑文章分类</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>编辑文章分类</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { %>
    <% if (Model != null) { %><%= Html.Hidden("Id") %><% } %>
    <p>名称：<%= Html.TextBox("Name") %></p>
    <p>上级分类：<%= Html.DropDownList("ParentId", "无") %></p>
    <p>状态：<%= Html.DropDownList("State") %></p>
    <p>导航栏顺序：<%= Html.TextBox("NavBarOrder") %></p>
    <p>侧栏顺序：<%= Html.TextBox("SideBarOrder") %></p>
    <p>首页顺序：<%= Html.TextBox("HomeOrder") %></p>
    <p><%= Html.CheckBox("IsHot") %>首页热门 <%= Html.CheckBox("createAuthority") %>创建栏目管理权限</p>
    <input type="submit" value="保存" />
<% } %>
</asp:Content>
