<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<UserProfile>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑用户</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>编辑用户 <%: Model.UserName %></h2>
    <% using (Html.BeginForm()) { %>
        <p>姓名：<%= Html.TextBox("name", Model.Name) %></p>
        <p>警号：<%= Html.TextBox("policeId", Model.PoliceId) %></p>
        <p>部门：<%= Html.DropDownList("departmentId", "") %></p>
        <h3>角色</h3>
        <% foreach (var role in (Dictionary<string, bool>)ViewData["Roles"]) { %>
            <label><input type="checkbox" name="roles" value="<%: role.Key %>" <%= role.Value ? "checked=\"checked\"" : "" %> /> <%: role.Key %></label>
        <% } %>
        <h3>权限</h3>
        <% foreach (var authority in (List<Authority>)ViewData["Authorities"]) { %>
            <label><input type="checkbox" name="authorityIds" value="<%: authority.Id %>" <%= Model.Authorities.Any(a => a.Id == authority.Id) ? "checked=\"checked\"" : "" %> />
                <%: authority.Name %> <%: authority.ArticleCategory != null ? authority.ArticleCategory.Name : authority.Department != null ? authority.Department.Name : "全部" %></label><br />
        <% } %>
        <p><input type="submit" value="保存" /></p>
    <% } %>
</asp:Content>
