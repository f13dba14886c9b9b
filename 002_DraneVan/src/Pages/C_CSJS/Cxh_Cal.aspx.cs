/*
 * Page class with an empty load handler, so loading this page runs no custom server code in this
 * class.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace DraneVan.Pages.C_CSJS
{
    public class Cxh_Cal : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
