<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Resource>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">资料管理</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>资料管理</h2>
<p><%= Html.ActionLink("上传资料", "Create") %></p>
<table>
    <tr><th><%= Html.SortableColumn("文件名", "OriginalFileName") %></th><th><%= Html.SortableColumn("类型", "ContentType") %></th><th><%= Html.SortableColumn("上传者", "PostUserName") %></th><th><%= Html.SortableColumn("上传时间", "PostTime") %></th><th></th></tr>
<% foreach (var resource in Model) { %>
    <tr>
        <td><%= Html.ActionLink(resource.OriginalFileName, "Index", new { id = resource.Id }) %></td>
        <td><%: resource.ContentType %></td>
        <td><%: resource.PostUserName %></td>
        <td><%: resource.PostTime %></td>
        <td><% using (Html.BeginForm("Delete", "Resources", new { id = resource.Id })) { %><input type="submit" value="删除" /><% } %></td>
    </tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
