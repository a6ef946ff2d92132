/*
 * Holds the API host and debug switch that App, KV and Merchant read when building each REST
 * client.
 */
using System;

namespace business
{
    public  class ApiOption
    {
        public    static string APIHOST = "http://dev.invoice.example";
        public static bool Debug = true;
        public static void InitParams(string apihost,string useDebug)
        {
            APIHOST = apihost;
            // Case and surrounding spaces are ignored, so " True " enables debug while "1" or
            // "yes" disables it.
            Debug = useDebug.ToLower().Trim() == "true";
        }
    }
}
