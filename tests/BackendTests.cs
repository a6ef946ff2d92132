using business;
using Model.api.change_phone;
using Model.api.collect;
using Model.api.invit;
using Model.api.log;
using Model.api.login;
using Model.api.message;
using Model.api.product;
using Model.api.register;
using Model.api.update;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace tests
{
    /// <summary>The stand-in back end, started once on a free loopback port, with ApiOption pointed at it.</summary>
    public class Backend
    {
        public static stubs.ApiServer Server;

        public Backend()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Server = new stubs.ApiServer($"http://127.0.0.1:{port}/");
            Server.Start();
            ApiOption.InitParams($"http://127.0.0.1:{port}", "false");
            SysOption.InitParams();
        }

        public static string Code(string phone)
        {
            Assert.True(Merchant.Smscode(phone));
            return Server.SmsCodes[phone];
        }
    }

    /// <summary>ApiOption and SysOption are static: their tests run one at a time.</summary>
    [CollectionDefinition("static options")]
    public class StaticOptions : ICollectionFixture<Backend>
    {
    }

    [Collection("static options")]
    public class BackendTests
    {
        private static readonly string ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");

        [Fact]
        public void SmscodeIsSentForAPhoneOnly()
        {
            Assert.True(Merchant.Smscode("13900000001"));
            Assert.False(Merchant.Smscode(""));
        }

        [Fact]
        public void RegisterThenLoginWithTheSmsCode()
        {
            // Appending a digit gives a seven-digit code that can never equal the six-digit one
            // sent, so the first registration is refused. The code read back afterwards is still
            // the sent one, because a failed check does not clear it.
            var req = new ReqRegister { phone = "13900000002", co_name = "上海甲公司", tax_id = "913100001", sms_code = Backend.Code("13900000002") + "9" };
            Assert.NotEqual(0, Merchant.Register(req).code);
            req.sms_code = Backend.Server.SmsCodes["13900000002"];
            RespRegister reg = Merchant.Register(req);
            Assert.Equal(0, reg.code);
            Assert.True(reg.details.co_id > 0);
            Assert.NotEmpty(reg.details.qr_code);

            RespLogin login = Merchant.Login(new ReqLogin { phone = "13900000002", sms_code = req.sms_code });
            Assert.Equal(reg.details.co_id, login.details.co_id);
            Assert.Equal("上海甲公司", login.details.co_name);
            // Without an invite code the expiry is the moment of registration, so the days left
            // round to 0 and the synced expiry falls within a minute of now.
            Assert.Equal(0, login.details.valid_days);
            SysOption.SyncValidInfo(login.details.expiry_date, login.details.valid_days);
            Assert.True(Math.Abs((SysOption.ValidInfo.details.Expiry_date - DateTime.Now).TotalMinutes) < 1);
            Assert.NotEqual(0, Merchant.Login(new ReqLogin { phone = "13900000002", sms_code = "x" }).code);
        }

        [Fact]
        public void ChangePhoneMovesTheLogin()
        {
            int co_id = Merchant.Register(new ReqRegister { phone = "13900000003", co_name = "B", tax_id = "2", sms_code = Backend.Code("13900000003") }).details.co_id;
            // The Code calls run in order: the second code for 13900000003 replaces the first,
            // which registration has already used.
            var change = new ReqChangePhone { sid = co_id.ToString(), phone = "13900000003", sms_code = Backend.Code("13900000003"), phone_new = "13900000004", sms_code_new = Backend.Code("13900000004") };
            Assert.Equal(0, Merchant.ChangePhone(change).code);

            Assert.Equal(co_id, Merchant.Login(new ReqLogin { phone = "13900000004", sms_code = change.sms_code_new }).details.co_id);
            Assert.NotEqual(0, Merchant.Login(new ReqLogin { phone = "13900000003", sms_code = change.sms_code }).code);
        }

        [Fact]
        public void InviteGivesFreeDaysThatValidityReports()
        {
            int inviter = Merchant.Register(new ReqRegister { phone = "13900000005", co_name = "C", tax_id = "3", sms_code = Backend.Code("13900000005") }).details.co_id;
            File.WriteAllText(ConfigFile, "co_id=" + inviter + "\n");
            SysOption.InitParams();
            // With free = 1, registering with this code sets the expiry 30 days ahead, and the
            // ceiling of just under 30 days reports 30.
            RespInvit invit = Merchant.Invit(new ReqInvit { free = 1, free_days = 30 });
            Assert.NotEmpty(invit.details.invite_code);

            var req = new ReqRegister { phone = "13900000006", co_name = "D", tax_id = "4", sms_code = Backend.Code("13900000006"), invite_code = invit.details.invite_code };
            int invited = Merchant.Register(req).details.co_id;
            Assert.Equal(30, Merchant.Login(new ReqLogin { phone = req.phone, sms_code = req.sms_code }).details.valid_days);

            File.WriteAllText(ConfigFile, "co_id=" + invited + "\n");
            SysOption.SyncValidInfo();
            Assert.Equal(0, SysOption.ValidInfo.code);
            Assert.Equal(0, SysOption.ValidInfo.details.user_type);
            Assert.Equal(30, SysOption.ValidInfo.details.valid_days);

            File.WriteAllText(ConfigFile, "co_id=99999\n");
            SysOption.SyncValidInfo();
            Assert.NotEqual(0, SysOption.ValidInfo.code);
        }

        [Fact]
        public async Task ScannedDetailsComeAsMessagesAndAreCollected()
        {
            int co_id = Merchant.Register(new ReqRegister { phone = "13900000007", co_name = "E", tax_id = "5", sms_code = Backend.Code("13900000007") }).details.co_id;
            using (var web = new WebClient { Proxy = null })
            {
                for (int i = 1; i <= 2; i++)
                {
                    web.UploadValues(Backend.Server.Prefix + "scan", new NameValueCollection
                    {
                        { "co_id", co_id.ToString() }, { "co_name", "Buyer " + i }, { "tax_id", "91" }, { "amount", "100" },
                        { "address", "1 Road" }, { "mobile", "021-1" }, { "bank_name", "Bank" }, { "bank_account", "6222" }
                    });
                }
            }
            var req = new ReqMessage { ver = "2.0", co_id = co_id.ToString() };
            // Messages come back one per call, in the order they were scanned. The test expects
            // showAddress and showBank to join their two fields with a space.
            RespMessage first = Merchant.SyncMessge(req);
            Assert.Equal(1, first.message_type);
            Assert.Equal("Buyer 1", first.details.co_name);
            Assert.Equal(100, first.details.amount);
            Assert.Equal("1 Road 021-1", first.details.showAddress);
            Assert.Equal("Bank 6222", first.details.showBank);

            var second = new TaskCompletionSource<RespMessage>();
            // The callback overload passes its reply to SetResult, and awaiting the task waits for
            // it. Once both tasks are taken the queue is empty and message_type is 0.
            Merchant.SyncMessge(req, second.SetResult);
            Assert.Equal("Buyer 2", (await second.Task).details.co_name);
            Assert.Equal(0, Merchant.SyncMessge(req).message_type);

            // Collect is accepted only for a task that a message call delivered to this company;
            // task 99999 was never delivered.
            var collect = new ReqCollect { ver = "2.0", co_id = co_id.ToString(), task_id = first.details.task_id, data = "{}", status = 1, mac_address = "00-11", match_success = 1 };
            Assert.Equal(0, Merchant.Collect(collect).code);
            collect.task_id = 99999;
            Assert.NotEqual(0, Merchant.Collect(collect).code);
        }

        [Fact]
        public async Task LogIsHandedToTheCallback()
        {
            var ok = new TaskCompletionSource<RespLog>();
            Merchant.Log(new ReqLog { ver = "2.0", log = "{plugin1ver:1}" }, ok.SetResult);
            Assert.Equal(0, (await ok.Task).code);

            var tooLong = new TaskCompletionSource<RespLog>();
            Merchant.Log(new ReqLog { ver = "2.0", log = new string('x', 513) }, tooLong.SetResult);
            Assert.NotEqual(0, (await tooLong.Task).code);
        }

        [Fact]
        public void ProductsComeInOrderWithCheckedAndTheirQrCode()
        {
            int co_id = Merchant.Register(new ReqRegister { phone = "13900000008", co_name = "F", tax_id = "6", sms_code = Backend.Code("13900000008") }).details.co_id;
            var products = Merchant.ProductList(new ReqProduct { sid = co_id.ToString() }).details;
            Assert.Equal(new[] { 11, 12, 13 }, products.ConvertAll(p => p.product_id));
            Assert.Equal(new[] { 0, 1, 0 }, products.ConvertAll(p => p.check));
            Assert.Equal("199.00", products[1].price);
            Assert.NotEmpty(products[0].qrcode);
        }

        [Fact]
        public void QrCodeIsSavedAndLoaded()
        {
            string qr = Merchant.Register(new ReqRegister { phone = "13900000009", co_name = "G", tax_id = "7", sms_code = Backend.Code("13900000009") }).details.qr_code;
            // A fresh folder under the temp directory keeps runs apart. The PNG is drawn at four
            // pixels per module, so even the smallest 21-module code is wider than 20 pixels.
            string folder = Path.Combine(Path.GetTempPath(), "qr" + Guid.NewGuid().ToString("N"));
            Assert.True(Merchant.Base64StringToImage(qr, folder));
            using (Bitmap bmp = Merchant.LoadImage(folder))
            {
                Assert.True(bmp.Width > 20);
            }
            Assert.False(Merchant.Base64StringToImage("no base64!", folder));
        }

        [Fact]
        public void KeyValuesAreSavedAndQueried()
        {
            Assert.True(KV.KVSave("window_count", "{\"a\":2}"));
            Assert.Equal("{\"a\":2}", KV.KVQuery("window_count"));
            Assert.Equal(2, KV.KVQueryJson<Dictionary<string, int>>("window_count")["a"]);
            Assert.Equal("", KV.KVQuery("never_saved"));
            Assert.Null(KV.KVQueryJson<Dictionary<string, int>>("never_saved"));
        }

        [Fact]
        public void SystemSettingsComeFromKeyValues()
        {
            SysOption.InitParams();
            Assert.True(SysOption.ExsitWindow("增值税专用发票开具"));
            Assert.False(SysOption.ExsitWindow("记事本"));

            Assert.True(KV.KVSave("sys_automatch", "1"));
            Assert.True(KV.KVSave("sys_taxwindows", "开具增值税普通发票,Form1税"));
            Assert.True(KV.KVSave("page_word", "{\"title\":\"开票助手\"}"));
            // UseAutoMatch is reset first, so only a reload of the saved sys_automatch can make
            // the later check pass.
            SysOption.UseAutoMatch = false;
            SysOption.InitParams();

            Assert.True(SysOption.UseAutoMatch);
            // A title matches when it contains one of the comma-separated names. The saved list
            // replaces the earlier one, so the first title no longer matches.
            Assert.True(SysOption.ExsitWindow("开具增值税普通发票 - 1"));
            Assert.True(SysOption.ExsitWindow("主窗口Form1税"));
            Assert.False(SysOption.ExsitWindow("增值税专用发票开具"));
            Assert.Equal("开票助手", SysOption.GetPageWord("title"));
            Assert.Equal("默认", SysOption.GetPageWord("missing", "默认"));
        }

        [Fact]
        public void UpdateIsOfferedToAnOlderVersionOnly()
        {
            RespCheckUpdate older = App.CheckUpdate(new ReqCheckUpdate { sid = "1", current_version = "2.0.9", content = "" });
            Assert.True(older.details.need_update);
            Assert.Equal("2.1.0", older.details.last_version);
            Assert.False(App.CheckUpdate(new ReqCheckUpdate { sid = "1", current_version = "2.1.0", content = "" }).details.need_update);
        }
    }
}
