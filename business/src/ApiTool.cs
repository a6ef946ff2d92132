/*
 * Adds signature headers to a request, using SysOption's shared API header.
 */
using RestSharp;

namespace business
{
    public class ApiTool
    {
        public static void SignRequest(ref RestRequest req)
        {
            sign.SignData(ref req, SysOption.ApiHeader);
        }
    }
}
