<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PhysicalExaminationItem>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑体检项目</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>编辑体检项目</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { var flags = Model == null ? 0 : Model.Categories; %>
<%= Html.Hidden("Id", Model == null ? 0 : Model.Id) %>
<p>名称：<%= Html.TextBox("Name") %></p>
<p>上级项目：<%= Html.DropDownList("ParentId", "(无)") %></p>
<p>类型：<%= Html.RadioButton("ValueType", 1) %>数值/文本 <%= Html.RadioButton("ValueType", 2) %>选项</p>
<p>格式：<%= Html.TextBox("ValueFormat") %> (如 {0}/{1} mmHg)</p>
<p>分类：<% var names = new[] { "男", "女", "年度体检", "入职体检" }; for (int i = 0; i < names.Length; i++) { %>
<input type="checkbox" name="Categories" value="<%= 1 << i %>" <%= (flags & 1 << i) != 0 ? "checked=\"checked\"" : "" %> /><%: names[i] %><% } %></p>
<input type="submit" value="保存" />
<% } %>
</asp:Content>
