/*
 * Request and response shapes for logging in with a phone and SMS code; the response details
 * return the unit id and name, the invite code and expiry data.
 */
using System;

namespace Model.api.login
{
    public class ReqLogin
    {
        public String phone { get; set; } 
        public String sms_code { get; set; } 
    }
    public class Detail
    {
        public Int32 co_id { get; set; }//单位ID
        public String co_name { get; set; }//单位名称
        public String qr_code { get; set; }//邀请码
        /// <summary>
        /// Kept as text; the Expiry_date property in api_valid's Detail shows how such a value is
        /// turned into a DateTime.
        /// </summary>
        public String expiry_date { get; set; }//到期日期(Unix时间戳)
        public Int32 valid_days { get; set; }//有效天数
    }
    public class RespLogin
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息
        public Detail details { get; set; }//信息明细

    }
    
}
