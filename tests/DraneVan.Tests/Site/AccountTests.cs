using Xunit;

namespace DraneVan.Tests.Site
{
    public class AccountTests
    {
        [Fact]
        public void RegisterAndLogInOnThePcPage()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            Assert.Equal("ok", site.Register("frmLoginPC.aspx", account));
            Assert.Equal("OK", site.Login("frmLoginPC.aspx", account[0], account[2]));
        }

        [Fact]
        public void RegisterAndLogInOnTheMobilePage()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            Assert.Equal("ok", site.Register("frmLoginMobile.aspx", account));
            Assert.Equal("OK", site.Login("frmLoginMobile.aspx", account[3], account[2]));
        }

        [Fact]
        public void LoginHandlerKeepsTheSession()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            Assert.Equal("OK", site.Register("ASHX/login.ashx", account));
            Assert.Equal("OK", site.Login("ASHX/login.ashx", account[1], account[2]));
            // getTreeCombox reads the account from the session that the login wrote.
            Assert.StartsWith("[{\"id\":\"M01\"", site.Get("ASHX/getTreeCombox.ashx?action=getTree"));
        }

        [Fact]
        public void MobileAndAppLoginsTakePlainFields()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            site.Register("ASHX/login.ashx", account);
            Assert.Equal("OK", site.Get("ASHX/login.ashx?action=loginMobile&UID=" + account[3] + "&P=" + account[2]));
            Assert.Equal("OK", site.Post("ASHX/APPTools.ashx?action=APPLogin", "account", account[0], "password", account[2]));
            Assert.Equal("密码错误,请仔细想想....", site.Post("ASHX/APPTools.ashx?action=APPLogin", "account", account[0], "password", "wrong"));
        }

        [Theory]
        [InlineData("frmLoginPC.aspx")]
        [InlineData("ASHX/login.ashx")]
        public void ChangePassword(string page)
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            site.Register(page, account);
            Assert.Equal("ok", site.Post(page + "?action=modPass", "username", SiteClient.Encrypt(account[0]), "oldpasswd", SiteClient.Encrypt(account[2]), "newpasswd", SiteClient.Encrypt("new" + account[2])));
            Assert.Equal("OK", site.Login(page, account[0], "new" + account[2]));
        }

        [Fact]
        public void WrongPasswordUnknownUserAndSecondRegistrationAreRefused()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            site.Register("frmLoginPC.aspx", account);
            Assert.Equal("账户、电话号码或姓名已被注册，请重新输入！", site.Register("frmLoginPC.aspx", account));
            Assert.Equal("账户、电话号码或姓名已被注册，请重新输入！", site.Register("ASHX/login.ashx", account));
            Assert.Equal("密码错误,请仔细想想....", site.Login("frmLoginPC.aspx", account[0], "wrong"));
            Assert.Equal("没有这个用户,请仔细想想你注册时用名字....", site.Login("ASHX/login.ashx", "nobody" + account[0], account[2]));
            Assert.Equal("用户名或密码有误,请仔细想想....", site.Post("ASHX/login.ashx?action=modPass", "username", SiteClient.Encrypt(account[0]), "oldpasswd", SiteClient.Encrypt("wrong"), "newpasswd", SiteClient.Encrypt("x")));
        }

        [Fact]
        public void SmsCodeGoesThroughTheStandIn()
        {
            SiteClient site = new SiteClient();
            string phone = SiteClient.NewAccount()[3];
            Assert.Equal("", site.Post("frmLoginPC.aspx?action=YANZHENG", "phoneNo", phone, "code", "123456"));
            // The page writes the response's Data to the server's output, which start.sh logs.
            string log = System.IO.File.ReadAllText("/tmp/dranevan/fastcgi.log");
            Assert.Contains("\"Action\":\"SendSms\",\"PhoneNumbers\":\"" + phone + "\"", log);
        }
    }
}
