/*
 * End-to-end tests that drive the running site through SiteClient and check the user table
 * directly with SiteClient.Sql. Each test registers a new account from SiteClient.NewAccount, so
 * tests sharing one database don't collide. The account array holds the account at 0, the user
 * name at 1, the password at 2 and the phone number at 3. The same register, login and
 * password-change flow runs against the PC page, the mobile page and login.ashx, which answer
 * success as "ok" or "OK" depending on entry point and action. A SiteClient keeps its session
 * between calls, and the session and SMS tests rely on that.
 */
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
            // The pswd column must not hold the password as typed.
            Assert.NotEqual(account[2], SiteClient.Sql("select pswd from user where user_account=@a", "@a", account[0]));
        }

        [Fact]
        public void RegisterAndLogInOnTheMobilePage()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            Assert.Equal("ok", site.Register("frmLoginMobile.aspx", account));
            // The mobile page logs in by phone number (account[3]) rather than by account.
            Assert.Equal("OK", site.Login("frmLoginMobile.aspx", account[3], account[2]));
            Assert.NotEqual(account[2], SiteClient.Sql("select pswd from user where user_account=@a", "@a", account[0]));
        }

        [Fact]
        public void LoginHandlerKeepsTheSession()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            Assert.Equal("OK", site.Register("ASHX/login.ashx", account));
            // login.ashx logs in by user name (account[1]).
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
            // The password goes in the body, never in the address.
            Assert.NotEqual("OK", site.Get("ASHX/login.ashx?action=loginMobile&UID=" + account[3] + "&P=" + account[2]));
            // The same credentials succeed when posted as form fields, so the refusal above
            // depends on how the password is sent.
            Assert.Equal("OK", site.Post("ASHX/login.ashx?action=loginMobile", "UID", account[3], "P", account[2]));
            Assert.Equal("OK", site.Post("ASHX/APPTools.ashx?action=APPLogin", "account", account[0], "password", account[2]));
            // A wrong password on APPLogin gets the same reply text as on the login pages.
            Assert.Equal("密码错误,请仔细想想....", site.Post("ASHX/APPTools.ashx?action=APPLogin", "account", account[0], "password", "wrong"));
        }

        [Theory]
        [InlineData("frmLoginPC.aspx")]
        [InlineData("frmLoginMobile.aspx")]
        [InlineData("ASHX/login.ashx")]
        public void ChangePassword(string page)
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            site.Register(page, account);
            // modPass takes all three fields encrypted with SiteClient.Encrypt and replies with
            // lowercase ok on all three entry points.
            Assert.Equal("ok", site.Post(page + "?action=modPass", "username", SiteClient.Encrypt(account[0]), "oldpasswd", SiteClient.Encrypt(account[2]), "newpasswd", SiteClient.Encrypt("new" + account[2])));
            Assert.NotEqual("new" + account[2], SiteClient.Sql("select pswd from user where user_account=@a", "@a", account[0]));
            Assert.Equal("OK", site.Login(page, account[0], "new" + account[2]));
        }

        [Theory]
        [InlineData("frmLoginPC.aspx")]
        [InlineData("frmLoginMobile.aspx")]
        [InlineData("ASHX/login.ashx")]
        public void LoginAndPasswordChangeTouchOnlyTheAccountThatWasChecked(string page)
        {
            // B's user name is A's account, so both rows answer to it, A's first.
            string[] a = SiteClient.NewAccount(), b = SiteClient.NewAccount();
            b[1] = a[0];
            SiteClient site = new SiteClient();
            site.Register(page, a);
            site.Register(page, b);
            // B's stored value is read before A's change, so the check below can show that B's row
            // was left alone.
            string bPassword = SiteClient.Sql("select pswd from user where user_account=@a", "@a", b[0]);
            Assert.Equal("ok", site.Post(page + "?action=modPass", "username", SiteClient.Encrypt(a[0]), "oldpasswd", SiteClient.Encrypt(a[2]), "newpasswd", SiteClient.Encrypt("new" + a[2])));
            Assert.Equal(bPassword, SiteClient.Sql("select pswd from user where user_account=@a", "@a", b[0]));
            Assert.Equal("OK", site.Login(page, a[0], "new" + a[2]));
            // A new client is used so that B's login can't lean on the session opened by A's
            // login.
            Assert.Equal("OK", new SiteClient().Login(page, b[0], b[2]));
        }

        [Fact]
        public void WrongPasswordUnknownUserAndSecondRegistrationAreRefused()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            site.Register("frmLoginPC.aspx", account);
            // Registering the same array again is refused on both the PC page and login.ashx,
            // since the account, phone and name are all taken.
            Assert.Equal("账户、电话号码或姓名已被注册，请重新输入！", site.Register("frmLoginPC.aspx", account));
            Assert.Equal("账户、电话号码或姓名已被注册，请重新输入！", site.Register("ASHX/login.ashx", account));
            Assert.Equal("密码错误,请仔细想想....", site.Login("frmLoginPC.aspx", account[0], "wrong"));
            // An unknown account gets a different message from a wrong password.
            Assert.Equal("没有这个用户,请仔细想想你注册时用名字....", site.Login("ASHX/login.ashx", "nobody" + account[0], account[2]));
            Assert.Equal("用户名或密码有误,请仔细想想....", site.Post("ASHX/login.ashx?action=modPass", "username", SiteClient.Encrypt(account[0]), "oldpasswd", SiteClient.Encrypt("wrong"), "newpasswd", SiteClient.Encrypt("x")));
        }

        [Fact]
        public void SmsCodeGoesThroughTheStandIn()
        {
            SiteClient site = new SiteClient();
            string[] account = SiteClient.NewAccount();
            string phone = account[3];
            // Sending a code replies with an empty body; the request it built is only visible in
            // the server log read next.
            Assert.Equal("", site.Post("frmLoginPC.aspx?action=YANZHENG", "phoneNo", phone, "code", "123456"));
            // The page writes the response's Data to the server's output, which start.sh logs.
            string log = System.IO.File.ReadAllText("/tmp/dranevan/fastcgi.log");
            Assert.Contains("\"Action\":\"SendSms\",\"PhoneNumbers\":\"" + phone + "\"", log);

            // The server picks the code, and registration wants the code that went to that phone.
            string code = site.SmsCode("frmLoginPC.aspx", phone);
            // The code is six digits, each from 1 to 9.
            Assert.Matches("^[1-9]{6}$", code);
            Assert.Equal("验证码错误", site.Register("frmLoginPC.aspx", account, "123456"));
            // The right code from a different SiteClient is still refused, so the code is tied to
            // the session that asked for it.
            Assert.Equal("验证码错误", new SiteClient().Register("frmLoginPC.aspx", account, code));
            // The two refused attempts don't use up the code, since the original client still
            // registers with it.
            Assert.Equal("ok", site.Register("frmLoginPC.aspx", account, code));
        }
    }
}
