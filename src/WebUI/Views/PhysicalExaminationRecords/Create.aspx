<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<PhysicalExaminationDetail>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑体检记录</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>编辑体检记录</h2>
<% using (Html.BeginForm()) { var r = ViewData["Record"] as PhysicalExaminationRecord; %>
<p>警号：<%= Html.TextBox("PoliceId", r == null ? "" : r.PoliceId) %></p>
<p>体检日期：<%= Html.TextBox("ExaminationDate", r == null ? "" : r.ExaminationDate.ToString("yyyy-MM-dd")) %></p>
<table><%= Html.ShowDetailsForm(((List<PhysicalExaminationItem>)ViewData["Items"]).Where(i => (i.ParentId ?? 0) == 0), Model) %></table>
<input type="submit" value="保存" />
<% } %>
</asp:Content>
