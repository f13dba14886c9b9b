/*
 * Page_Load is empty, so this page runs no server-side code when it loads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DraneVan.MobilePages.A_FlowCal
{
    public partial class SuduCal : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
