/*
 * Hands a request for the application's default page to ASP.NET MVC: it rewrites the path to the
 * application root, runs MvcHttpHandler so routing sees the root URL and uses the Home/Index
 * defaults, then restores the original path.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Mvc;
namespace WebUI
{
    public partial class _Default : System.Web.UI.Page
    {
        public void Page_Load(object sender, EventArgs e)
        {
            String OriginalPath = Request.Path;
            //Change URL to the ROOT
            HttpContext.Current.RewritePath(Request.ApplicationPath, false);
            IHttpHandler httpHandler = new MvcHttpHandler();
            //execute MVC handler
            httpHandler.ProcessRequest(HttpContext.Current);
            //Restore the path
            HttpContext.Current.RewritePath(OriginalPath, false);
        }
    }
}
