/*
 * Computes the request signature. Parameters are sorted by name, their values joined with '|',
 * then the header's sid, version and a seconds timestamp are added, and the result is hashed with
 * HMAC-SHA1 under a fixed key and hex-encoded. The sid, version, timestamp and signature are then
 * added as request headers, so SignData must run after every parameter is present.
 */
using common;
using Model.api.header;
using RestSharp;
using RestSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Security.Cryptography;
using System.Text;
namespace business
{
    public class sign
    {
        public static void SignData(ref RestRequest req, header hder)
        {
            List<Parameter> pars = req.Parameters;
            string timeStr = GetTimeStampTen();
            // Sorts the request's own parameter list in place with culture-sensitive
            // string.CompareTo, so the request's parameter order changes too.
            pars.Sort(delegate (Parameter x, Parameter y)
            {
                return x.Name.CompareTo(y.Name);
            });
            string orgdata = "";
            for (int i = 0; i < pars.Count; i++)
            {
                // E.g. parameters k=a, v=b, ver=2.0 give "a|b|2.0|" before the header fields are
                // appended.
                orgdata += pars[i].Value + "|";
            }
            orgdata += hder.sid.Text + "|";
            orgdata += hder.ver.Text + "|";
            orgdata += timeStr;
            orgdata = sign.SHA(orgdata, "YOUR_SIGN_SECRET");
            req.AddHeader(hder.sid.Label, hder.sid.Text);
            req.AddHeader(hder.ver.Label, hder.ver.Text);
            // The same timestamp string that was hashed is sent, so the signature can be
            // recomputed from the headers.
            req.AddHeader(hder.timestamp.Label, timeStr);
            req.AddHeader(hder.signdata.Label, orgdata);
        }

        /// <summary>
        /// Returns 40 lowercase hex characters, two for each byte of the 20-byte HMAC-SHA1 output.
        /// </summary>
        public static string SHA(string orgData, string secret)//原始字串果HEX字串
        {
            HMACSHA1 objHMAC = new HMACSHA1(System.Text.Encoding.UTF8.GetBytes(secret));//SHA-1，金鑰
            byte[] bytesData = System.Text.Encoding.UTF8.GetBytes(orgData);//utf8格式
            byte[] hashData = objHMAC.ComputeHash(bytesData);
            objHMAC.Dispose();
            StringBuilder strb = new StringBuilder();
            foreach (var item in hashData)
            {
                strb.AppendFormat("{0:x2}", item);//換成base 16
            }
            return strb.ToString();//轉出來
        }

        public static string GetTimeStampTen()
        {
            var st = DateTime.Now.ToUniversalTime();
            // Whole seconds, truncated by integer division, returned as a decimal string.
            Int64 retval = (st.Ticks - 621355968000000000) / TimeSpan.TicksPerSecond;
            return retval.ToString();
        }
    }
}
