<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<PhysicalExaminationDetail>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">体检记录</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>体检记录</h2>
<% var r = (PhysicalExaminationRecord)ViewData["Record"]; var p = ViewData["UserProfile"] as UserProfile; %>
<p>警号：<%: r.PoliceId %> 体检日期：<%: r.ExaminationDate.ToString("yyyy-MM-dd") %></p>
<% if (p != null) { %><p>姓名：<%: p.Name %> 部门：<%: p.Department == null ? "" : p.Department.Name %></p><% } %>
<table><%= Html.ShowDetails(((List<PhysicalExaminationItem>)ViewData["Items"]).Where(i => (i.ParentId ?? 0) == 0), Model) %></table>
</asp:Content>
