<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Link>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑链接</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>编辑链接</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { %>
<%= Html.Hidden("Id", Model == null ? 0 : Model.Id) %>
<p>名称：<%= Html.TextBox("Name") %></p>
<p>地址：<%= Html.TextBox("Url") %></p>
<p>位置：<%= Html.DropDownList("Position") %></p>
<p>顶部顺序：<%= Html.TextBox("TopOrder") %></p>
<p>底部顺序：<%= Html.TextBox("BottomOrder") %></p>
<input type="submit" value="保存" />
<% } %>
</asp:Content>
