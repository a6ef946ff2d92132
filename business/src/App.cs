/*
 * Asks the server whether an update is available. Each call builds a fresh RestClient, turns the
 * request object's properties into POST parameters, signs them and executes synchronously.
 * Transport failures are logged and reported as null.
 */
using common;
using Model.api;
using Model.api.update;
using RestSharp;
using RestSharp.Extensions;
using System.Net;

namespace business
{
    public class App
    {
        private const string CHECKUPDATEURL = "/api/pc/check_update";
        private const int timeout = 10 * 1000;
        private static RestClient GetRestClient()
        {
            var client = new RestClient(ApiOption.APIHOST);
            client.Timeout = timeout;
            #region 调试模式
            // In debug mode requests go through a fixed local proxy; otherwise an empty WebProxy
            // is assigned.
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

        public static RespCheckUpdate CheckUpdate(ReqCheckUpdate req)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(CHECKUPDATEURL, Method.POST);
            request.AddObject(req);

            // Signing has to come after AddObject because the signature is computed over the
            // parameters present at this point.
            ApiTool.SignRequest(ref request);

            var response = client.Execute<RespCheckUpdate>(request);
            // Only ErrorException is checked, so a reply the server marks as failed still comes
            // back as Data.
            if (response.ErrorException != null)
            {
                LogHelper.WriteLog($"[business] [CheckUpdate] p: {JsonHelper.ToJson(request.Parameters)}, err:{response.ErrorMessage}");
                return null;
            }
            return response.Data;
        }
    }
}
