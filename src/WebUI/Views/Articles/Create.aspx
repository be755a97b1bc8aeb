<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Article>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑文章</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>编辑文章</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { %>
    <% if (Model != null) { %><%= Html.Hidden("Id") %><%= Html.Hidden("PostUserName") %><%= Html.Hidden("Clicks") %><% } %>
    <%= Html.Hidden("lastAllowPublish") %>
    <p>标题：<%= Html.TextBox("Title") %> <%= Html.ValidationMessage("Title") %></p>
    <p>分类：<%= Html.DropDownList("CategoryId", "请选择") %> <%= Html.ValidationMessage("CategoryId") %></p>
    <p>内容：<%= Html.TextArea("Body") %></p>
    <p>标题图片：<%= Html.TextBox("SubjectImage") %></p>
    <p>标签(用逗号分隔)：<%= Html.TextBox("tags") %></p>
    <p><%= Html.CheckBox("IsTopMost") %>置顶 <%= Html.CheckBox("IsHighlight") %>推荐 <%= Html.CheckBox("AllowPublish") %>发布</p>
    <input type="submit" value="保存" />
<% } %>
</asp:Content>
