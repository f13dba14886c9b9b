/*
 * Page_Load does nothing, so loading this page executes no server-side logic at all.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DraneVan.MobilePages.A_FlowCal
{
    public partial class penzui : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
