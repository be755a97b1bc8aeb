<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<PeResult>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">我的体检结果</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>我的体检结果</h2>
<% using (Html.BeginForm("My", "Pe", FormMethod.Get)) { %>
年份<%= Html.DropDownList("year") %> <input type="submit" value="查询" />
<% } %>
<% Html.RenderPartial("Results"); %>
</asp:Content>
