<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<p>今日提问：<%: ViewData["TodayCount"] %>　问题总数：<%: ViewData["TotalCount"] %>　已解决：<%: ViewData["ResolvedCount"] %></p>
