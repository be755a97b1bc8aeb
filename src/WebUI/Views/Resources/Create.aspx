<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">上传资料</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>上传资料</h2>
<% using (Html.BeginForm("Create", "Resources", FormMethod.Post, new { enctype = "multipart/form-data" })) { %>
    <input type="file" name="filedata" /> <%= Html.ValidationMessage("filedata") %>
    <input type="submit" value="上传" />
<% } %>
</asp:Content>
