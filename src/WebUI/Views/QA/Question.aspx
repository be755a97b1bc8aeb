<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Question>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server"><%: Model.Title %></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<% var states = new[] { "未解决", "已解决", "已关闭" };
   var state = (int)Model.State.GetValueOrDefault();
   var asker = Request.IsAuthenticated && User.Identity.Name == Model.PostUserName; %>
<h2><%: Model.Title %></h2>
<p><%: Model.Category == null ? "" : Model.Category.Name %> 提问人：<%: Model.PostUserName %> <%: Model.PostTime %> 状态：<%: states[state] %> <%: (bool)ViewData["Resolved"] ? "已采纳答案" : "尚无采纳答案" %>
<% if (asker) for (int s = 0; s < states.Length; s++) if (s != state) { %><%= Html.ActionLink("设为" + states[s], "ChangeQuestionState", new { id = Model.Id, state = (QuestionState)s }) %> <% } %></p>
<p><%: Model.Body %></p>
<h3>回答</h3>
<% foreach (var a in Model.Answers) { %>
<p><%: a.Body %><br /><%: a.PostUserName %> <%: a.PostTime %>
<% if (a.State == AnswerState.Accepted) { %>已采纳<% } else if (asker) { %><%= Html.ActionLink("采纳", "ChangeAnswerState", new { id = a.Id, state = AnswerState.Accepted }) %><% } %></p>
<% } %>
<% if (Request.IsAuthenticated) using (Html.BeginForm("PostAnswer", "QA")) { %>
<%= Html.Hidden("questionId", Model.Id) %><%= Html.TextArea("Body", "") %> <input type="submit" value="回答" />
<% } %>
</asp:Content>
