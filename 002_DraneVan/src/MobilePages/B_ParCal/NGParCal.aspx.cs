/*
 * Page_Load is empty; loading this page performs no server-side work of its own.
 */
using DraneVan;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DraneVan.MobilePages.B_ParCal
{
    public partial class NGParCal : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

    }
}
