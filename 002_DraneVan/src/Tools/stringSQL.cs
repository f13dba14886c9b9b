/*
 * Holds shared SQL text as public static strings. The strings ending in an opening quote expect
 * the caller to append a value and a closing quote.
 */
using System.Linq;
using System.Web;

namespace DraneVan.Tools
{
    public class stringSQL
    {
        public stringSQL()
        {
        }

        public static string strSQL_User = "select * from user where user_Name='";
        
        public static string strSQL_Menu = "select * from system_menu order by showorder";
        
        public static string strSQL_Org = "select * from organization order by ID";
        public static string strSQL_Org_Parent_ID = "select * from organization where org_parent_id='";

        public static string strSQL_Device_Type = "select * from Device_Type order by parent_ID, showOrder";
        public static string strSQL_Device_Type_Parent_ID = "select * from Device_Type where parent_id='";

    }
}
