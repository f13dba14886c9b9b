/*
 * These tests drive the running site over HTTP through SiteClient, and each test logs in a fresh
 * account on its own cookie session. Writes go to the tree handler's actions as packed "par"
 * strings, and the tests compare the exact JSON or message text that comes back. The account name,
 * LoginNewAccount()[0], serves as the organization-ID prefix, so runs never share rows. Steps
 * within a test depend on order: reads follow the inserts they expect, and an order is bought
 * before it is activated.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Xunit;

namespace DraneVan.Tests.Site
{
    public class RecordTests
    {
        /// <summary>
        /// Actions are appended after "action=", so a suffix such as "getOrder&amp;type=wjh" adds a
        /// second query parameter.
        /// </summary>
        private const string Tree = "ASHX/getTreeCombox.ashx?action=";

        [Fact]
        public void StationsMeteringPointsAndCylindersFormTheTrees()
        {
            SiteClient site = new SiteClient();
            // With a = "a" plus ten hex digits, the root organization is a+"00" and the stations
            // under it are a+"01" and a+"02".
            string a = site.LoginNewAccount()[0];
            // The par string names the table, then "x~x", then alternating field~value tokens
            // joined by tildes.
            Assert.Equal("成功添加1条记录！", site.Post(Tree + "insertData", "par", "organization,x~x,ORG_ID~" + a + "01~ORG_NAME~S1~ORG_PARENT_ID~" + a + "00"));
            site.Post(Tree + "insertData", "par", "jld,x~x,JLD_Name~J1~ORG_ID~" + a + "01");
            site.Post(Tree + "insertData", "par", "gsc,x~x,SRJ~G1~CPH~C1~ORG_ID~" + a + "01");

            // The root's text is the user name (account[1]) followed by "00". It is closed because
            // it has the child S1, and S1 is an open leaf because nothing sits under it in the
            // organization tree.
            Assert.Equal("[{\"id\":\"" + a + "00\",\"text\":\"u" + a.Substring(1) + "00\",\"state\":\"closed\",\"children\":[{\"id\":\"" + a + "01\",\"text\":\"S1\",\"state\":\"open\"}]}]", site.Get(Tree + "getORG"));
            // J1's generated ID is unknown, so only the prefix of the child list and J1's own node
            // are checked.
            Assert.Contains("{\"id\":\"" + a + "01\",\"text\":\"S1\",\"state\":\"closed\",\"children\":[{\"id\":\"", site.Get(Tree + "getJld"));
            Assert.Contains("\"text\":\"J1\",\"state\":\"open\"}", site.Get(Tree + "getJld"));
            Assert.Contains("{\"id\":\"G1\",\"text\":\"C1\",\"state\":\"open\"}", site.Get(Tree + "getGSC"));

            // A second station, with no metering point, gets an empty list.
            site.Post(Tree + "insertData", "par", "organization,x~x,ORG_ID~" + a + "02~ORG_NAME~S2~ORG_PARENT_ID~" + a + "00");
            // The result has two parts: DWZC lists the stations, and JLD maps each station ID to
            // its metering points.
            string select = site.Get(Tree + "getJldSelect");
            Assert.StartsWith("[{\"DWZC\":[{\"ORG_ID\":\"" + a + "01\",\"ORG_NAME\":\"S1\"},{\"ORG_ID\":\"" + a + "02\",\"ORG_NAME\":\"S2\"}]},{\"JLD\":[{\"" + a + "01\":[{\"ID\":\"", select);
            Assert.Contains("\"JLD_Name\":\"J1\"}],\"" + a + "02\":[]}]}]", select);
            // Deserializing proves the text is valid JSON, since the call throws on malformed
            // input.
            new JavaScriptSerializer().DeserializeObject(select);
            // The mobile action, keyed by phoneNo set to the account name, must return the same
            // text byte for byte.
            Assert.Equal(select, site.Post("ASHX/APPTools.ashx?action=getJldMobile", "phoneNo", a));

            // The top menu in showorder order, 10 after 5.
            MatchCollection top = Regex.Matches(site.Get(Tree + "getTree"), "\"id\":\"(M\\d\\d)\"");
            // The pattern needs a quote right after two digits, so four-digit submenu IDs such as
            // M0101 are skipped.
            Assert.Equal("M01 M02 M03 M04 M05 M10", string.Join(" ", top.Cast<Match>().Select(m => m.Groups[1].Value)));
            Assert.StartsWith("[{\"value\":\"" + a + "01\",\"text\":\"S1\",\"children\": [{\"value\":\"", site.Post("ASHX/APPTools.ashx?action=getJldMobilePicker", "phoneNo", a));
        }

        [Fact]
        public void MeteringParametersAreSavedAndReadBack()
        {
            SiteClient site = new SiteClient();
            site.LoginNewAccount();
            // A fresh GUID keeps this metering point's parameters apart from every other run.
            string jld = System.Guid.NewGuid().ToString("N");
            // The first save for a jldid/gnmk pair adds a row, and the second save with the same
            // pair modifies it. Reading back 4,5,6 shows the update replaced the value.
            Assert.Equal("成功添加ID为" + jld + "的计量参数！", site.Post(Tree + "saveJldPar", "jldid", jld, "gnmk", "KB", "Par", "{\"Par\":\"1,2,3\"}"));
            Assert.Equal("成功修改ID为" + jld + "的计量参数！", site.Post(Tree + "saveJldPar", "jldid", jld, "gnmk", "KB", "Par", "{\"Par\":\"4,5,6\"}"));
            string saved = site.Post(Tree + "getJldPar", "jldid", jld, "gnmk", "KB");
            Assert.Matches("^\\{\"ID\":\"\\d+\",\"JLD_ID\":\"" + jld + "\",\"GNMK\":\"KB\",\"Par\":\"4,5,6\"\\}$", saved);
            Assert.Equal(saved, site.Post("ASHX/APPTools.ashx?action=getJldPar", "jldid", jld, "gnmk", "KB"));
        }

        [Fact]
        public void GridRowsAreInsertedUpdatedAndDeleted()
        {
            SiteClient site = new SiteClient();
            string a = site.LoginNewAccount()[0];
            // SaveDataGrid's par is table@inserted@updated@deleted, with an empty JSON section
            // where a part is empty. Here the two rows both go into the inserted part.
            Assert.Equal("成功添加2条记录！", site.Post(Tree + "SaveDataGrid", "par", "jld@[{\"JLD_Name\":\"K1\",\"ORG_ID\":\"" + a + "\"},{\"JLD_Name\":\"K2\",\"ORG_ID\":\"" + a + "\"}]@@"));
            string grid = site.Post(Tree + "getDataGrid", "par", "jld,ORG_ID~" + a);
            Assert.Matches("^\\{\"total\":2,\"rows\":\\[\\{\"ID\":\"\\d+\",\"JLD_Name\":\"K1\",\"ORG_ID\":\"" + a + "\"\\},.*\\],\"title\":\\[\\{\"title\": \"\", \"field\":\"ck\"", grid);
            string id = System.Text.RegularExpressions.Regex.Match(grid, "\"ID\":\"(\\d+)\"").Groups[1].Value;

            Assert.Equal("成功修改1条记录！", site.Post(Tree + "SaveDataGrid", "par", "jld@@[{\"ID\":\"" + id + "\",\"JLD_Name\":\"K3\"}]@"));
            Assert.Equal("成功保存1条记录！", site.Post(Tree + "updateData", "par", "jld,ID~" + id + ",JLD_Name~K4"));
            Assert.Contains("{\"ID\":\"" + id + "\",\"JLD_Name\":\"K4\"}", site.Post(Tree + "SaveOneDataGrid", "par", "jld@[]@[{\"name\":\"ID\",\"value\":\"" + id + "\"},{\"name\":\"JLD_Name\",\"value\":\"K4\"}]@[]"));
            Assert.Equal("成功删除1条记录！", site.Post(Tree + "delData", "par", "jld,ID~" + id));
            // K2 is expected at the next ID, id+1, and deleting it leaves the grid empty.
            Assert.Equal("成功删除1条记录！", site.Post(Tree + "SaveDataGrid", "par", "jld@@@[{\"ID\":\"" + (int.Parse(id) + 1) + "\"}]"));
            Assert.StartsWith("{\"total\":0,", site.Post(Tree + "getDataGrid", "par", "jld,ORG_ID~" + a));

            // A failed write says so, and the accounts' and purchases' tables are the administrator's.
            Assert.Equal("成功添加-1条记录！", site.Post(Tree + "insertData", "par", "jld,x~x,JLD_Name~" + new string('K', 300) + "~ORG_ID~" + a));
            // An ordinary account is refused on both the user table and the buy_total table.
            Assert.Equal("没有权限！", site.Post(Tree + "getDataGrid", "par", "user,~"));
            Assert.Equal("没有权限！", site.Post(Tree + "updateData", "par", "buy_total,USER_ID~" + a + ",remaintimes~99"));
        }

        [Fact]
        public void MessagesAreSavedAndListed()
        {
            SiteClient site = new SiteClient();
            string user = site.LoginNewAccount()[1];
            string saved = site.Post(Tree + "saveMessage", "ly_date", "2026-12-01 08:30:00", "Par", "{\"user_Name\":\"" + user + "\",\"ly_content\":\"hello\"}");
            Assert.Matches("^\\[\\{\"ID\":\"\\d+\",\"user_Name\":\"" + user + "\",\"ly_content\":\"hello\",\"ly_date\":\"[^\"]+\"\\}\\]$", saved);
            Assert.Equal(saved, site.Get(Tree + "getMessage"));
        }

        /// <summary>
        /// Registers an account, moves its registration back past the 10-day trial (in the database)
        /// and logs it in.
        /// </summary>
        private static string[] LoginAfterTheTrial(SiteClient site)
        {
            string[] account = SiteClient.NewAccount();
            site.Register("ASHX/login.ashx", account);
            // The update runs between registration and login, on a separate database connection.
            SiteClient.Sql("update user set regDateTime='2026-01-01 00:00:00' where user_account=@a", "@a", account[0]);
            site.Login("ASHX/login.ashx", account[0], account[2]);
            return account;
        }

        [Fact]
        public void AnOrderIsPlacedActivatedAndEnablesItsFunction()
        {
            SiteClient site = new SiteClient();
            string[] account = LoginAfterTheTrial(site);
            // Prefixing the account name gives each test run its own order ID.
            string a = account[0], order = "D" + a;
            Assert.Contains("\"Menu_ID\":\"M0101\"", site.Post("Pages/Z_System/BUY_GN.aspx?action=getDataGrid", "par", ""));
            Assert.Contains("\"买断价格\":\"2000\"", site.Post("Pages/Z_System/buy.aspx?action=getDataGrid", "par", "system_menu@Menu_ID~'M0101'"));
            // activeOrderNo on buy.aspx with a par returns the same price data as getDataGrid.
            Assert.Contains("\"买断价格\":\"2000\"", site.Post("Pages/Z_System/buy.aspx?action=activeOrderNo", "par", "system_menu@Menu_ID~'M0101'"));

            // The grid's last row is its footer, which SaveDataGrid drops.
            string rows = "[{\"Menu_ID\":\"M0101\",\"Buy_Type\":\"买次数\",\"Buy_Num\":\"2\"},{\"Menu_ID\":\"M0102\",\"Buy_Type\":\"包月\",\"Buy_Num\":\"1\"},{\"Menu_ID\":\"M0103\",\"Buy_Type\":\"无限制\",\"Buy_Num\":\"1\"},{\"Menu_ID\":\"\",\"Buy_Type\":\"\",\"Buy_Num\":\"\"}]";
            // The third part packs account_root_order. The count is 3 because only three of the
            // four rows are saved after the footer is dropped.
            Assert.Equal("成功购买3模块！", site.Post(Tree + "SaveDataGrid", "par", "buy_detail@" + rows + "@" + a + "_" + a + "00_" + order + "@"));
            Assert.Equal("[{\"id\":\"" + order + "\",\"text\":\"" + order + "\",\"state\":\"open\"}]", site.Get(Tree + "getOrder&type=wjh"));

            // The trial is over and the order is not yet activated, so the function is still off.
            Assert.Equal("0", site.Post(Tree + "getEnable", "userID", a, "menuID", "M0101"));
            Assert.Equal("新购买3项功能！", site.Post("Pages/Z_System/BUY_GN.aspx?action=activeOrderNo", "userID", a, "orderID", order));
            Assert.Equal("[{\"id\":\"" + order + "\",\"text\":\"" + order + "\",\"state\":\"open\"}]", site.Get(Tree + "getOrder&type=yjh"));
            Assert.Equal("1", site.Post(Tree + "getEnable", "userID", a, "menuID", "M0101"));
            Assert.Equal("1", site.Post(Tree + "getEnable", "userID", a, "menuID", "M0102"));

            // Two uses bought: two calls count them down, the third and getEnable find none left.
            Assert.Equal("1", site.Post(Tree + "setRemainTimes", "userID", a, "menuID", "M0101"));
            Assert.Equal("1", site.Post(Tree + "setRemainTimes", "userID", a, "menuID", "M0101"));
            Assert.Equal("0", site.Post(Tree + "setRemainTimes", "userID", a, "menuID", "M0101"));
            Assert.Equal("0", site.Post(Tree + "getEnable", "userID", a, "menuID", "M0101"));
            // M0103 was bought with a different Buy_Type, so a use leaves it enabled.
            Assert.Equal("1", site.Post(Tree + "setRemainTimes", "userID", a, "menuID", "M0103"));
            Assert.Equal("1", site.Post(Tree + "getEnable", "userID", a, "menuID", "M0103"));
        }

        [Fact]
        public void TheTrialOpensEveryFunctionForTenDays()
        {
            // A just-registered account is still inside its trial, so a function with no purchase
            // is enabled and a use succeeds.
            SiteClient fresh = new SiteClient();
            string a = fresh.LoginNewAccount()[0];
            Assert.Equal("1", fresh.Post(Tree + "getEnable", "userID", a, "menuID", "M0101"));
            Assert.Equal("1", fresh.Post(Tree + "setRemainTimes", "userID", a, "menuID", "M0101"));

            SiteClient site = new SiteClient();
            string old = LoginAfterTheTrial(site)[0];
            // The same calls return 0 once the registration date is moved back.
            Assert.Equal("0", site.Post(Tree + "getEnable", "userID", old, "menuID", "M0101"));
            Assert.Equal("0", site.Post(Tree + "setRemainTimes", "userID", old, "menuID", "M0101"));
        }

        [Theory]
        [InlineData("default.aspx")]
        [InlineData("Pages/A_FLowCal/JLD_GL.aspx")]
        [InlineData("Pages/B_YSYZ/Z_singleCal.aspx")]
        [InlineData("Pages/B_YSYZ/Z_Table_Cal.aspx")]
        [InlineData("Pages/C_CSJS/Htl_cal.aspx")]
        [InlineData("Pages/C_CSJS/QT_cal.aspx")]
        [InlineData("Pages/C_CSJS/Cxh_Cal.aspx")]
        [InlineData("Pages/C_CSJS/md_Cal.aspx")]
        [InlineData("Pages/C_CSJS/SOS_cal.aspx")]
        [InlineData("Pages/C_CSJS/bzjx_cal.aspx")]
        [InlineData("Pages/C_CSJS/RZ_Cal.aspx")]
        [InlineData("Pages/D_CNG/GSC_GL.aspx")]
        [InlineData("Pages/D_CNG/Gsc_Cal.aspx")]
        [InlineData("Pages/D_CNG/zxc_cal.aspx")]
        [InlineData("Pages/D_CNG/gas_Table_Cal.aspx")]
        [InlineData("Pages/E_SQGYJS/SQNL_Cal.aspx")]
        [InlineData("Pages/Z_System/messagePad.aspx")]
        [InlineData("Pages/Z_System/system_Menu.aspx")]
        [InlineData("Pages/Z_System/USER_GL.aspx")]
        [InlineData("Pages/Z_System/QX_GL.aspx")]
        [InlineData("Pages/Z_System/JG_GL.aspx")]
        [InlineData("MobilePages/A_FlowCal/penzui.aspx")]
        [InlineData("MobilePages/A_FlowCal/SuduCal.aspx")]
        [InlineData("MobilePages/B_ParCal/NGParCal.aspx")]
        [InlineData("MobilePages/B_ParCal/Z_TableCal.aspx")]
        [InlineData("MobilePages/C_CNG/CNGV_TableCal.aspx")]
        public void EveryOtherPageOpens(string page)
        {
            // Each page is fetched by a new client with no login, and only the status code is
            // checked.
            Assert.Equal(HttpStatusCode.OK, new SiteClient().Status(page));
        }
    }
}
