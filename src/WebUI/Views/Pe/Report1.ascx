<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<WebUI.Models.PeReport1ViewModel>" %>
<% using (Html.BeginForm("Report1", "Pe", FormMethod.Get)) { %>
年份<%= Html.DropDownList("year", Model.Years, "全部") %> 单位<%= Html.DropDownList("organization", Model.Organizations, "全部") %> <input type="submit" value="统计" />
<% } %>
<% var o = Model.Summary.Overall; %>
<table>
<tr><th>体检人数</th><th>30岁及以下异常</th><th>31~45岁异常</th><th>46岁及以上异常</th></tr>
<tr><td><%: o.ArchivesTotal %></td><% foreach (var a in o.Abnormal) { %><td><%: a.Key %></td><% } %></tr>
</table>
<table>
<tr><th></th><% foreach (var n in new[] { "血压", "血脂", "心", "脑", "肾", "肝胆", "肠胃", "糖尿病", "风湿", "肿瘤", "腰颈椎", "结石", "肺", "其他" }) { %><th><%: n %></th><% } %></tr>
<% for (int i = 0; i < Model.Summary.HighDiseases.Count; i++) { %>
<tr><th><%: i == 0 ? "人数" : "异常率(%)" %></th><% foreach (var v in Model.Summary.HighDiseases[i]) { %><td><%: v %></td><% } %></tr>
<% } %>
</table>
