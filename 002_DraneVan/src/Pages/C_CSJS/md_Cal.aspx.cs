/*
 * Page class with an empty load handler, so loading this page runs no custom server code of its
 * own in this class.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DraneVan.Tools;
using DraneVan;

namespace DraneVan.Pages.C_CSJS
{
    public class md_Cal : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
