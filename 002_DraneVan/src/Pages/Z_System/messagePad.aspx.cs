using System;
using MySql.Data.MySqlClient;
using MySql.Data;
using DraneVan.Tools;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace DraneVan.Pages.Z_System
{
    public class messagePad : System.Web.UI.Page
    {
        /// <summary>
        /// Page_Load is empty, so this code-behind performs no server-side work when the page
        /// loads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
