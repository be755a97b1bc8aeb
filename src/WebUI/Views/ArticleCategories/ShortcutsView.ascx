<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<ArticleCategory>>" %>
<% Html.RenderPartial("CategoriesView"); %>
