using Model.api.header;
using RestSharp;

namespace business
{
    public class ApiTool
    {
        public static void SignRequest(ref RestRequest req)
        {
            header hder = SysOption.ApiHeader;
            sign.SignData(ref req, hder);
        }
    }
}
