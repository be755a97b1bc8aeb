<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<PeResult>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">体检结果</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>体检结果</h2>
<% using (Html.BeginForm("List", "Pe", FormMethod.Get)) { %>
年份<%= Html.DropDownList("year", "全部") %> 单位<%= Html.DropDownList("org", "全部") %> 级别<%= Html.DropDownList("level", "全部") %>
姓名<%= Html.TextBox("name") %> 性别<%= Html.DropDownList("sex", "全部") %> 年龄<%= Html.TextBox("ageFrom") %>至<%= Html.TextBox("ageTo") %>
<input type="submit" value="查询" />
<% } %>
<p><%= Html.ActionLink("导出Excel", "ExportExcel", (RouteValueDictionary)ViewData["RouteValues"]) %> <%= Html.ActionLink("统计报表", "Report1") %> <%= Html.ActionLink("集体统计", "CollectiveView") %></p>
<% Html.RenderPartial("Results"); %>
</asp:Content>
