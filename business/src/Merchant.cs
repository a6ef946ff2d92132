/*
 * Client for the merchant API: SMS codes, registration, login, phone change, validity check,
 * messages, usage logs, collection, product list and invite codes, plus saving and loading a QR
 * code PNG. Each API method builds a new RestClient from ApiOption, turns the request object's
 * properties or explicit values into POST parameters, signs them through ApiTool with SysOption's
 * header, and executes. Most methods treat a null Data or a nonzero code as failure, log the
 * request and response, and still return Data, leaving callers to inspect it. SyncMessge has a
 * callback form and Log has only one, both executed asynchronously.
 */
using common;
using Model.api;
using Model.api.change_phone;
using Model.api.collect;
using Model.api.invit;
using Model.api.login;
using Model.api.log;
using Model.api.message;
using Model.api.product;
using Model.api.register;
using Model.api.smscode;
using Model.api.valid;
using RestSharp;
using RestSharp.Extensions;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;

namespace business
{
    public class Merchant
    {
        private const string SMSURL = "api/pc/smscode";
        private const string REGISTERURL = "api/pc/register";
        private const string MSGURL = "/api/pc/message";
        private const string COLLECTURL = "/api/pc/collect";
        private const string LOGURL = "/api/pc/log";
        private const string INVITURL = "/api/pc/invitecode";
        private const string FILEQRCODE = "qrcode";
        private const string LOGINURL = "/api/pc/login";
        private const string CHANGEPHONEURL = "/api/pc/change_phone";
        private const string VALIDURL = "/api/pc/valid";
        private const string PRODUCTURL = "/api/pc/product_list";
        private const int timeout = 10 * 1000;

        /// <summary>
        /// Ten-second timeout, and in debug mode a fixed local proxy, else an empty WebProxy.
        /// </summary>
        private static RestClient GetRestClient()
        {
            var client = new RestClient(ApiOption.APIHOST);
            client.Timeout = timeout;
            #region 调试模式
            if (ApiOption.Debug)
            {
                client.Proxy = new WebProxy("http://127.0.0.1:8888");
            }
            else
            {
                client.Proxy = new WebProxy();
            }
            #endregion
            return client;
        }

        public static bool Smscode(string phoneNo)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(SMSURL, Method.POST);
            // The version is written as a literal here rather than read from SysOption.apiver;
            // both are "2.0" in the code shown.
            request.AddParameter("ver", "2.0");
            request.AddParameter("phone", phoneNo);

            // Signing must follow the last AddParameter, because the signature covers the
            // parameter values present at that moment.
            ApiTool.SignRequest(ref request);

            var response = client.Execute<RespSmscode>(request);
            // Only a parsed reply with code 0 counts as sent; every other outcome is logged with
            // the phone parameter and the full response, and returns false.
            if (response.Data != null && response.Data.code == 0)
            {
                return true;
            }
            LogHelper.WriteLog($"[business] [Smscode] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            return false;
        }

        public static RespRegister Register(ReqRegister req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(REGISTERURL, Method.POST);
            // AddObject turns each public property of the request object into a POST parameter,
            // and these are what SignData sorts and hashes.
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            var response = client.Execute<RespRegister>(request);
            // The failure is logged, but Data is returned either way and may be null, so callers
            // must check both null and code.
            if (!(response.Data != null && response.Data.code == 0))
            {
                LogHelper.WriteLog($"[business] [Register] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            }
            return response.Data;
        }

        /// <summary>
        /// Same pattern as Register: Data is returned even when code is nonzero, and null when
        /// nothing could be parsed.
        /// </summary>
        public static RespLogin Login(ReqLogin req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(LOGINURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            var response = client.Execute<RespLogin>(request);
            if (!(response.Data != null && response.Data.code == 0))
            {
                LogHelper.WriteLog($"[business] [Register] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            }
            return response.Data;
        }
        /// <summary>
        /// Returns the parsed reply whatever its code; a failed call or body yields null after
        /// logging.
        /// </summary>
        public static RespChangePhone ChangePhone(ReqChangePhone req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(CHANGEPHONEURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            var response = client.Execute<RespChangePhone>(request);
            if (!(response.Data != null && response.Data.code == 0))
            {
                LogHelper.WriteLog($"[business] [Register] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            }
            return response.Data;
        }

        /// <summary>
        /// SysOption.SyncValidInfo stores the result of this call in ValidInfo, so a failure there
        /// leaves ValidInfo null.
        /// </summary>
        public static RespValid Valid(ReqValid req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(VALIDURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            var response = client.Execute<RespValid>(request);
            if (!(response.Data != null && response.Data.code == 0))
            {
                LogHelper.WriteLog($"[business] [valid] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            }
            return response.Data;
        }

        /// <summary>
        /// Blocking variant: the caller waits up to the ten-second client timeout for the reply.
        /// </summary>
        public static RespMessage SyncMessge(ReqMessage req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(MSGURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            var response = client.Execute<RespMessage>(request);
            if (!(response.Data != null && response.Data.code == 0))
            {
                LogHelper.WriteLog($"[business] [SyncMessge] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            }
            return response.Data;
        }

        /// <summary>
        /// Returns immediately, and the callback receives Data, possibly null, on whatever thread
        /// RestSharp completes the request on, so UI callers need to marshal back themselves.
        /// </summary>
        public static void SyncMessge(ReqMessage req, Action<RespMessage> callback)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(MSGURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            client.ExecuteAsync<RespMessage>(request, (response) =>
            {
                if (!(response.Data != null && response.Data.code == 0))
                {
                    LogHelper.WriteLog($"[business] [SyncMessge] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
                }
                callback(response.Data);
            });
        }

        /// <summary>
        /// Asynchronous and without failure logging; a null callback is allowed and simply discards
        /// the reply.
        /// </summary>
        public static void Log(ReqLog req, Action<RespLog> callback)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(LOGURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            client.ExecuteAsync<RespLog>(request, (response) =>
            {
                if (callback != null)
                {
                    callback(response.Data);
                }
            });
        }

        /// <summary>
        /// Failures are logged with the request parameters, and Data is returned whatever its code.
        /// </summary>
        public static RespCollect Collect(ReqCollect req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(COLLECTURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            var response = client.Execute<RespCollect>(request);
            if (!(response.Data != null && response.Data.code == 0))
            {
                LogHelper.WriteLog($"[business] [Collect] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            }
            return response.Data;
        }

        public static RespProduct ProductList(ReqProduct req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(PRODUCTURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            var response = client.Execute<RespProduct>(request);
            // Here only transport or deserialization errors are logged, not a nonzero code; Data
            // is returned in every case.
            if (response.ErrorException != null)
            {
                LogHelper.WriteLog($"[business] [RespProduct] p: {JsonHelper.ToJson(request.Parameters)}, err:{response.ErrorMessage}");
            }
            return response.Data;
        }
        public static RespInvit Invit(ReqInvit req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(INVITURL, Method.POST);
            request.AddObject(req);
            ApiTool.SignRequest(ref request);
            var response = client.Execute<RespInvit>(request);
            if (!(response.Data != null && response.Data.code == 0))
            {
                // Only the response is logged for this call, not the request parameters.
                LogHelper.WriteLog($"[business] [RespInvit] r:{JsonHelper.ToJson(response)}");
            }
            return response.Data;
        }

        /// <summary>
        /// Decodes the base64 text into a bitmap and writes it as qrcode.png inside foldPath,
        /// creating the folder if needed and replacing any existing file. Any exception, such as
        /// bad base64, data that is not an image or an IO error, is logged and yields false.
        /// </summary>
        public static bool Base64StringToImage(string inputStr, string foldPath)
        {
            try
            {
                if (!Directory.Exists(foldPath))
                {
                    Directory.CreateDirectory(foldPath);
                }
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(inputStr)))
                {
                    using (Bitmap bmpOut = new Bitmap(ms))
                    {
                        // The path is built exactly as in LoadImage, so the two read and write the
                        // same file.
                        string saveFile = foldPath + @"\" + FILEQRCODE + ".png";
                        if (File.Exists(saveFile))
                        {
                            File.Delete(saveFile);
                        }
                        bmpOut.Save(saveFile, ImageFormat.Png);
                        ms.Close();
                        return true;
                    }
                }
            }
            catch (Exception E)
            {
                LogHelper.WriteLog("Base64StringToImage 转换失败 ;Exception:" + E.ToString());
            }
            return false;
        }

        /// <summary>
        /// Reads the whole file into memory first so the Bitmap does not keep the PNG file open.
        /// The MemoryStream is not disposed because a Bitmap created from a stream needs that
        /// stream for as long as the Bitmap lives. A missing or unreadable file is logged and
        /// returns null.
        /// </summary>
        public static Bitmap LoadImage(string foldPath)
        {
            try
            {
                var v = File.ReadAllBytes(foldPath + @"\" + FILEQRCODE + ".png");
                var ms = new MemoryStream(v);

                return new Bitmap(ms);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("Base64StringToImage 转换失败;Exception：" + e.Message);
            }
            return null;
        }
    }
}
