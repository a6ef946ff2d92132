/*
 * Stores and fetches string values by key on the server's key-value endpoints. Each call builds
 * its own RestClient, adds the API version and key (and the value, for saves) as POST parameters,
 * signs them and executes synchronously. Failures are logged and turned into false or an empty
 * string. KVQueryJson layers JSON deserialization on top of KVQuery.
 */
using common;
using Model.api.RespKvQuery;
using Model.api.RespKvSave;
using RestSharp;
using RestSharp.Extensions;
using System.Net;

namespace business
{
    public class KV
    {
        private const string KVSAVEURL = "api/pc/kv/save";
        private const string KVQUERYURL = "api/pc/kv/get";
        private const int timeout = 10 * 1000;
        /// <summary>
        /// Ten-second timeout, and in debug mode a fixed local proxy, else an empty WebProxy, as in
        /// App and Merchant.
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

        public static bool KVSave(string k, string v)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(KVSAVEURL, Method.POST);
            request.AddParameter("ver", SysOption.apiver);
            request.AddParameter("k", k);
            request.AddParameter("v", v);

            // Signing runs after all parameters are added, since the signature is computed over
            // their values.
            ApiTool.SignRequest(ref request);

            var response = client.Execute<RespKvSave>(request);
            // Success needs a parsed reply with code 0; a network error, an unparsable body and a
            // nonzero code all return false.
            if (response.Data != null && response.Data.code == 0)
            {
                return true;
            }
            LogHelper.WriteLog($"[business] [KVSave] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            return false;
        }

        public static string KVQuery(string k)
        {
            var client = GetRestClient();
            RestRequest request = new RestRequest(KVQUERYURL, Method.POST);
            request.AddParameter("ver", SysOption.apiver);
            request.AddParameter("k", k);

            ApiTool.SignRequest(ref request);

            var response = client.Execute<RespKvQuery>(request);
            // An empty string stands for every failure, including a missing details object, so
            // callers cannot tell a stored empty value from an error.
            if (response.Data != null && response.Data.code == 0 && response.Data.details != null)
            {
                return response.Data.details.v;
            }
            LogHelper.WriteLog($"[business] [KVSave] p: {JsonHelper.ToJson(request.Parameters)}, r:{JsonHelper.ToJson(response)}");
            return "";
        }

        /// <summary>
        /// An empty query result yields default(T), null for reference types, without attempting
        /// deserialization.
        /// </summary>
        public static T KVQueryJson<T>(string k)
        {
            var c = KVQuery(k);
            if (c != "")
            {
                return JsonHelper.JsonDeserialize<T>(c);
            }
            return default(T);
        }
    }
}
