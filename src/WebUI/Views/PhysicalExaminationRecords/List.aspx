<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<PhysicalExaminationRecord>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">体检记录</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>体检记录</h2>
<%= Html.ActionLink("新建记录", "Create") %>
<% using (Html.BeginForm("List", "PhysicalExaminationRecords")) { %>
<%= Html.DropDownList("DepartmentId", "(全部部门)") %> <%= Html.TextBox("keyword") %> <input type="submit" value="查询" />
<% } %>
<table>
<tr><th><%= Html.SortableColumn("警号", "PoliceId") %></th><th>姓名</th><th>部门</th><th><%= Html.SortableColumn("体检日期", "ExaminationDate") %></th><th><%= Html.SortableColumn("录入人", "CreateUserName") %></th><th></th></tr>
<% foreach (var r in Model) { var p = r.Profile; %>
<tr><td><%: r.PoliceId %></td><td><%: p == null ? "" : p.Name %></td><td><%: p == null || p.Department == null ? "" : p.Department.Name %></td><td><%: r.ExaminationDate.ToString("yyyy-MM-dd") %></td><td><%: r.CreateUserName %></td>
<td><%= Html.ActionLink("查看", "Details", new { id = r.Id }) %> <%= Html.ActionLink("编辑", "Create", new { id = r.Id }) %>
<% using (Html.BeginForm("Delete", "PhysicalExaminationRecords", new { id = r.Id })) { %><input type="submit" value="删除" /><% } %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
