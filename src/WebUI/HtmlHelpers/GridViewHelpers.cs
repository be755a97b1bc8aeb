/*
 * HTML helpers for grid pages that build sortable column-header links and a numbered pager. Both
 * build route values the same way. They start from explicit values, by default
 * ViewData["RouteValues"], then add the current request's route values, except action, controller
 * and the key the link sets itself, so filters already chosen carry over to the new link. Sort
 * links read the SortColumn and SortDirection route values. The pager reads the page route value
 * and ViewData["TotalPages"]. The last PageLinks overload lays out the pager and takes the URL
 * builder as a delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Text;
using System.Web.Mvc.Html;

namespace WebUI.HtmlHelpers
{
	public static class GridViewHelpers
    {
        #region SortableColumn
        /// <summary>
        /// A view that stores nothing in ViewData["RouteValues"] passes null here, which the next
        /// overload accepts.
        /// </summary>
        public static string SortableColumn(this HtmlHelper html, string linkText, string sortColumn)
        {
            return SortableColumn(html, linkText, sortColumn, (RouteValueDictionary)html.ViewData["RouteValues"]);
        }

        public static string SortableColumn(this HtmlHelper html, string linkText, string sortColumn, RouteValueDictionary routeValues)
        {
            // Copying into a new dictionary keeps the Adds below from changing the caller's
            // routeValues.
            RouteValueDictionary routes = new RouteValueDictionary();

            if (routeValues != null)
                foreach (KeyValuePair<string, object> kv in routeValues)
                    routes.Add(kv.Key, kv.Value);

            foreach (KeyValuePair<string, object> kv in html.ViewContext.RouteData.Values)
            {
                // The sort keys are left out because the final overload adds them fresh for each
                // link.
                if (kv.Key.ToLower() != "action" && kv.Key.ToLower() != "controller" && kv.Key.ToLower() != "sortcolumn" && kv.Key.ToLower() != "sortdirection")
                {
                    // if key doesn't exist in routes dictionary then add the key from viewcontext to keep the
                    // existing selected filter
                    if (!routes.ContainsKey(kv.Key))
                        routes.Add(kv.Key, kv.Value);
                }
            }
            // Sort links always point back at the current action and controller.
            return SortableColumn(html, linkText, html.ViewContext.RouteData.Values["action"].ToString(), html.ViewContext.RouteData.Values["controller"].ToString(), routes, null, sortColumn);
        }


        public static string SortableColumn(this HtmlHelper html, string linkText, string actionName, string controllerName, RouteValueDictionary routeValues, IDictionary<string, object> htmlAttributes, string sortColumn)
        {
            // routeValues must not already hold sortColumn or sortDirection, because Add throws on
            // a duplicate key, and RouteValueDictionary keys ignore case.
            routeValues.Add("sortColumn", sortColumn);

            // Clicking the column that is already sorted flips its direction and marks the header
            // with an arrow for the current order. With Descending, the header shows ▼ and the
            // link asks for Ascending.
            if (sortColumn == (string)html.ViewContext.RouteData.Values["SortColumn"])
            {
                routeValues.Add("sortDirection", (html.ViewContext.RouteData.Values["SortDirection"].ToString() == "Descending" ? "Ascending" : "Descending"));
                linkText += (html.ViewContext.RouteData.Values["SortDirection"].ToString() == "Descending" ? " ▼" : " ▲"); // UTF Down/Up triangle
            }
            else
            {
                // Other columns keep the current direction, which is null when the route has none.
                routeValues.Add("sortDirection", html.ViewContext.RouteData.Values["SortDirection"]);
            }

            // A null route name lets the route table pick the route that matches.
            return HtmlHelper.GenerateLink(html.ViewContext.RequestContext, html.RouteCollection, linkText, null, actionName, controllerName, routeValues, htmlAttributes);
        }
        #endregion

        #region PageLinks
        public static string PageLinks(this HtmlHelper html)
        {
            return PageLinks(html, (RouteValueDictionary)html.ViewData["RouteValues"]);
        }
        public static string PageLinks(this HtmlHelper html, RouteValueDictionary routeValues)
        {
            // Shows a window of 5 numbered pages. The page route value and TotalPages must both be
            // present and numeric, or Int32.Parse throws. The lambda builds each page's URL only
            // when the pager asks for it.
            return PageLinks(html, Int32.Parse(html.ViewContext.RouteData.Values["page"].ToString()), Int32.Parse(html.ViewData["TotalPages"].ToString()), 5,
            i => {
                RouteValueDictionary routes = new RouteValueDictionary();

                if (routeValues != null)
                    foreach (KeyValuePair<string, object> kv in routeValues)
                        routes.Add(kv.Key, kv.Value);

                foreach (KeyValuePair<string, object> kv in html.ViewContext.RouteData.Values)
                {
                    if (kv.Key.ToLower() != "action" && kv.Key.ToLower() != "controller" && kv.Key.ToLower() != "page")
                    {
                        // if key doesn't exist in routes dictionary then add the key from viewcontext to keep the
                        // existing selected filter
                        if (!routes.ContainsKey(kv.Key))
                            routes.Add(kv.Key, kv.Value);
                    }
                }
                // page was skipped above so that each link can set its own number here.
                routes.Add("page", i);

                var urlHelper = new UrlHelper(html.ViewContext.RequestContext, html.RouteCollection);
                return urlHelper.Action(html.ViewContext.RouteData.Values["action"].ToString(), routes);
            });
        }

        /// <summary>
        /// Returns the links inside a div with class pager, or an empty string when totalPages is 1
        /// or less. Pages 1 and totalPages are always shown, and the window in between is clamped
        /// to pages 2 through totalPages - 1.
        /// </summary>
        public static string PageLinks(this HtmlHelper html, int currentPage, int totalPages, int pageCount, Func<int, string> pageUrl)
        {
            StringBuilder result = new StringBuilder();

            if (totalPages > 1)
            {
                // Example: currentPage 6, totalPages 10, pageCount 5 give a window from 4 to 8,
                // rendered as << 1 ... 4 5 [6] 7 8 ... 10 >>. With currentPage 1 the window is 2
                // to 3. With totalPages 2 the window is empty and only 1 and 2 show.
                int firstPageCount = Math.Max(currentPage - (pageCount / 2), 2);
                int lastPageCount = Math.Min(currentPage + (pageCount / 2), totalPages - 1);

                // Outer div
                TagBuilder divTag = new TagBuilder("div");
                divTag.AddCssClass("pager");

                // First +/-
                TagBuilder firstPlusMinusTag = null;
                // The previous-page arrow appears only when there is a page before this one.
                if (currentPage > 1)
                {
                    firstPlusMinusTag = new TagBuilder("a");
                    firstPlusMinusTag.MergeAttribute("href", pageUrl(currentPage - 1));
                    firstPlusMinusTag.AddCssClass("ui-helper-reset");
                    firstPlusMinusTag.AddCssClass("button");
                    firstPlusMinusTag.InnerHtml = "<<";
                    result.AppendLine(firstPlusMinusTag.ToString());
                }


                //------------------
                // First page
                TagBuilder firstTag = new TagBuilder("a");
                // The current page gets a highlight class and no href, so it renders as an anchor
                // that goes nowhere.
                firstTag.AddCssClass("ui-helper-reset");

                // If not on first page, add a link to it
                if (currentPage == 1)
                    firstTag.AddCssClass("ui-state-highlight");
                else
                    firstTag.MergeAttribute("href", pageUrl(1));

                firstTag.AddCssClass("button");
                firstTag.InnerHtml = "1";
                result.AppendLine(firstTag.ToString());

                //------------------
                // First separator
                if (firstPageCount - 1 > 1)
                {
                    firstTag = new TagBuilder("a");
                    // Shown whenever the window starts after page 2. The ellipsis links to the
                    // page just before the window, for example page 3 when the window starts at 4.
                    firstTag.MergeAttribute("href", pageUrl(firstPageCount - 1));
                    firstTag.AddCssClass("ui-helper-reset");
                    firstTag.AddCssClass("button");
                    firstTag.InnerHtml = "...";
                    result.AppendLine(firstTag.ToString());
                }

                //------------------
                // Middle pages
                for (int i = firstPageCount; i <= lastPageCount; i++)
                {
                    firstTag = new TagBuilder("a");
                    firstTag.AddCssClass("ui-helper-reset");

                    // If not on current page, add a link to it
                    if (i == currentPage)
                        firstTag.AddCssClass("ui-state-highlight");
                    else
                        firstTag.MergeAttribute("href", pageUrl(i));

                    firstTag.AddCssClass("button");
                    firstTag.InnerHtml = i.ToString();
                    result.AppendLine(firstTag.ToString());
                }

                //------------------
                // Second separator
                if (totalPages - lastPageCount > 1)
                {
                    firstTag = new TagBuilder("a");
                    // Mirrors the first separator: it appears when at least one page lies between
                    // the window and the last page, and it links to lastPageCount + 1.
                    firstTag.MergeAttribute("href", pageUrl(lastPageCount + 1));
                    firstTag.AddCssClass("ui-helper-reset");
                    firstTag.AddCssClass("button");
                    firstTag.InnerHtml = "...";
                    result.AppendLine(firstTag.ToString());
                }

                //------------------
                // Last page
                firstTag = new TagBuilder("a");
                // The last page is highlighted rather than linked when it is the current page.
                firstTag.AddCssClass("ui-helper-reset");
                // If not on last page, add a link to it
                if (currentPage == totalPages)
                    firstTag.AddCssClass("ui-state-highlight");
                else
                    firstTag.MergeAttribute("href", pageUrl(totalPages));

                firstTag.AddCssClass("button");
                firstTag.InnerHtml = totalPages.ToString();
                result.AppendLine(firstTag.ToString());

                //------------------
                // Last +/-
                if (currentPage < totalPages)
                {
                    // The next-page arrow appears only when a later page exists.
                    TagBuilder lastPlusMinusTag = new TagBuilder("a");
                    lastPlusMinusTag.MergeAttribute("href", pageUrl(currentPage + 1));
                    lastPlusMinusTag.AddCssClass("ui-helper-reset");
                    lastPlusMinusTag.AddCssClass("button");
                    lastPlusMinusTag.InnerHtml = ">>";
                    result.AppendLine(lastPlusMinusTag.ToString());
                }

                // Close the div
                divTag.InnerHtml = result.ToString();

                // TagBuilder.ToString renders the div with its class and the links collected in
                // result.
                return divTag.ToString();
            }
            else
                return string.Empty;
        }
        #endregion
    }
}
