<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Department>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑部门</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>编辑部门</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { %>
<%= Html.Hidden("Id", Model == null ? 0 : Model.Id) %>
<p>名称：<%= Html.TextBox("Name") %></p>
<p>上级部门：<%= Html.DropDownList("ParentId", "(无)") %></p>
<p><%= Html.CheckBox("createAuthority") %> 创建健康档案管理权限</p>
<input type="submit" value="保存" />
<% } %>
</asp:Content>
