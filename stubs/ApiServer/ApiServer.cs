// Stand-in for the invoice back end, which can't be had here: a small HttpListener server that
// keeps everything in memory, takes one request at a time and answers the client's signed forms
// with JSON {code, msg, details}. SMS codes are printed on the console instead of being sent, and
// payment never completes. Settings and products come from data.json beside the program.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace stubs
{
    public class ApiServer
    {
        private const string SECRET = "YOUR_SIGN_SECRET"; // the client's, in sign.cs

        private class Company
        {
            public int co_id;
            public string phone, co_name, tax_id;
            public DateTime expiry;
            public Queue<JObject> waiting = new Queue<JObject>();
            public HashSet<int> delivered = new HashSet<int>();
        }

        public readonly string Prefix;
        /// <summary>The last SMS code sent to each phone.</summary>
        public readonly Dictionary<string, string> SmsCodes = new Dictionary<string, string>();
        private readonly List<Company> companies = new List<Company>();
        private readonly Dictionary<string, int[]> invites = new Dictionary<string, int[]>(); // code: free, free_days
        private readonly Dictionary<string, string> kv = new Dictionary<string, string>();
        private readonly List<string> kept = new List<string>(); // collected results and logs
        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();
        private readonly Random random = new Random();
        private int lastTask;

        public ApiServer(string prefix)
        {
            Prefix = prefix;
            listener.Prefixes.Add(prefix);
            data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
        }

        public static void Main(string[] args)
        {
            var server = new ApiServer(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
            server.Start();
            Console.WriteLine("invoice back end stand-in listening on " + server.Prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                var f = new NameValueCollection(ctx.Request.QueryString);
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    f.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
                string route = ctx.Request.Url.AbsolutePath.Trim('/');
                object reply;
                try
                {
                    if (route != "scan")
                    {
                        CheckSign(f, ctx.Request.Headers);
                    }
                    reply = Route(route, f, ctx.Request.Headers["x-api-sid"]);
                }
                catch (Exception e)
                {
                    reply = new { code = 1, msg = e.Message };
                }
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        /// <summary>The fields sorted by name, each value and "|", then sid|ver|timestamp: HMAC-SHA1 as hex.</summary>
        private static void CheckSign(NameValueCollection f, NameValueCollection h)
        {
            List<string> names = f.AllKeys.Where(n => n != null).ToList();
            names.Sort((x, y) => x.CompareTo(y));
            string org = string.Concat(names.Select(n => f[n] + "|"))
                + h["x-api-sid"] + "|" + h["x-api-ver"] + "|" + h["x-api-timestamp"];
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(SECRET)))
            {
                string hex = string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(org)).Select(b => b.ToString("x2")));
                Check(hex == h["x-api-signdata"], "bad signature");
            }
        }

        private object Route(string route, NameValueCollection f, string sid)
        {
            Company co;
            switch (route)
            {
                case "api/pc/smscode":
                    string phone = f["phone"];
                    Check(!string.IsNullOrEmpty(phone), "phone is missing");
                    SmsCodes[phone] = random.Next(1000000).ToString("D6");
                    Console.WriteLine($"SMS to {phone}: your code is {SmsCodes[phone]}");
                    return Ok(null);
                case "api/pc/register":
                    CheckCode(f["phone"], f["sms_code"]);
                    Check(FindPhone(f["phone"]) == null, "phone already registered");
                    int days = 0;
                    if (!string.IsNullOrEmpty(f["invite_code"]))
                    {
                        Check(invites.ContainsKey(f["invite_code"]), "unknown invite code");
                        int[] invite = invites[f["invite_code"]];
                        days = invite[0] == 1 ? invite[1] : 0;
                    }
                    co = new Company { co_id = companies.Count + 1, phone = f["phone"], co_name = f["co_name"], tax_id = f["tax_id"], expiry = DateTime.UtcNow.AddDays(days) };
                    companies.Add(co);
                    return Ok(new { co.co_id, qr_code = ScanQr(co) });
                case "api/pc/login":
                    co = FindPhone(f["phone"]) ?? throw new ArgumentException("phone not registered");
                    CheckCode(co.phone, f["sms_code"]);
                    return Ok(new { co.co_id, co.co_name, qr_code = ScanQr(co), expiry_date = Unix(co.expiry), valid_days = ValidDays(co) });
                case "api/pc/change_phone":
                    co = Find(f["sid"]);
                    Check(co.phone == f["phone"], "phone is not the company's");
                    CheckCode(f["phone"], f["sms_code"]);
                    CheckCode(f["phone_new"], f["sms_code_new"]);
                    Check(FindPhone(f["phone_new"]) == null, "new phone already registered");
                    co.phone = f["phone_new"];
                    return Ok(null);
                case "api/pc/valid":
                    co = Find(f["sid"]);
                    return Ok(new { user_type = 0, expiry_date = Unix(co.expiry), valid_days = ValidDays(co) });
                case "api/pc/invitecode":
                    Find(sid);
                    string code;
                    do
                    {
                        code = random.Next(100000000).ToString("D8");
                    } while (invites.ContainsKey(code));
                    invites[code] = new[] { Int(f, "free"), Int(f, "free_days") };
                    return Ok(new { invite_code = code, qr_code = Qr(code) });
                case "scan":
                    co = Find(f["co_id"]);
                    int amount = Int(f, "amount");
                    co.waiting.Enqueue(JObject.FromObject(new
                    {
                        task_id = ++lastTask, co_name = f["co_name"], tax_id = f["tax_id"], amount, address = f["address"], mobile = f["mobile"], bank_name = f["bank_name"], bank_account = f["bank_account"],
                        notice = new { title = "Invoice request", content = $"{f["co_name"]} asks for an invoice of {amount}", ctime = Unix(DateTime.UtcNow) }
                    }));
                    return Ok(new { task_id = lastTask });
                case "api/pc/message":
                    co = Find(f["co_id"]);
                    if (co.waiting.Count == 0)
                    {
                        return new { code = 0, msg = "ok", message_type = 0 };
                    }
                    JObject m = co.waiting.Dequeue();
                    co.delivered.Add((int)m["task_id"]);
                    return new { code = 0, msg = "ok", message_type = 1, details = m };
                case "api/pc/collect":
                    co = Find(f["co_id"]);
                    Check(co.delivered.Contains(Int(f, "task_id")), "task was not delivered to this company");
                    return Keep($"collect co {co.co_id} task {f["task_id"]} status {f["status"]} match {f["match_success"]} mac {f["mac_address"]}: {f["data"]}");
                case "api/pc/log":
                    Check((f["log"] ?? "").Length <= 512, "log is over 512 characters");
                    return Keep("log: " + f["log"]);
                case "api/pc/product_list":
                    co = Find(f["sid"]);
                    return Ok(data["products"].OrderBy(p => (int)p["sort"]).Select(p =>
                    {
                        var x = (JObject)p.DeepClone();
                        x["qrcode"] = Qr($"{Prefix}pay?co_id={co.co_id}&product_id={p["product_id"]}");
                        return x;
                    }).ToList());
                case "api/pc/check_update":
                    Version current;
                    Check(Version.TryParse(f["current_version"], out current), "current_version is no version");
                    string last = (string)data["last_version"];
                    return Ok(new { need_update = current < new Version(last), update_type = (int)data["update_type"], last_version = last, update_xml = (string)data["update_xml"] });
                case "api/pc/kv/save":
                    Check(!string.IsNullOrEmpty(f["k"]), "k is missing");
                    kv[f["k"]] = f["v"] ?? "";
                    return Ok(null);
                case "api/pc/kv/get":
                    Check(kv.ContainsKey(f["k"] ?? ""), "key was never saved");
                    return Ok(new { k = f["k"], v = kv[f["k"]] });
            }
            throw new ArgumentException("unknown route " + route);
        }

        private static object Ok(object details)
        {
            return new { code = 0, msg = "ok", details };
        }

        private object Keep(string line)
        {
            kept.Add(line);
            Console.WriteLine(line);
            return Ok(null);
        }

        private static void Check(bool ok, string msg)
        {
            if (!ok)
            {
                throw new ArgumentException(msg);
            }
        }

        private static int Int(NameValueCollection f, string name)
        {
            int v;
            Check(int.TryParse(f[name], out v), name + " is no whole number");
            return v;
        }

        private void CheckCode(string phone, string code)
        {
            string sent;
            Check(phone != null && SmsCodes.TryGetValue(phone, out sent) && sent == code, "wrong sms code");
        }

        private Company Find(string co_id)
        {
            return companies.FirstOrDefault(c => c.co_id.ToString() == co_id) ?? throw new ArgumentException("unknown company");
        }

        private Company FindPhone(string phone)
        {
            return companies.FirstOrDefault(c => c.phone == phone);
        }

        private string ScanQr(Company co)
        {
            return Qr(Prefix + "scan?co_id=" + co.co_id);
        }

        private static string Qr(string text)
        {
            using (var gen = new QRCodeGenerator())
            using (QRCodeData qr = gen.CreateQrCode(text, QRCodeGenerator.ECCLevel.M))
            {
                return Convert.ToBase64String(new PngByteQRCode(qr).GetGraphic(4));
            }
        }

        private static string Unix(DateTime utc)
        {
            return ((long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
        }

        /// <summary>Days left, a part of a day counting as one; never below 0.</summary>
        private static int ValidDays(Company co)
        {
            return Math.Max(0, (int)Math.Ceiling((co.expiry - DateTime.UtcNow).TotalDays));
        }
    }
}
