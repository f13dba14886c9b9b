/*
 * Page class whose load handler is empty. It also exposes a public static double, dbPerJd, which
 * starts at 0 and is shared by all requests.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DraneVan;

namespace DraneVan.Pages.D_CNG
{
    public class gas_Table_Cal : System.Web.UI.Page
    {
        public static double dbPerJd = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
