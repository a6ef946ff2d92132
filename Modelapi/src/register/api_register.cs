/*
 * Request and response shapes for registering a unit with phone, unit name, tax id and SMS code,
 * plus an agent code, a device tax id and an invite code. The response returns the new unit id and
 * a QR code.
 */
using System;

namespace Model.api.register
{
    public class ReqRegister
    {
        public String phone { get; set; } 
        public String co_name { get; set; } 
        public String tax_id { get; set; }
        public String sms_code { get; set; } 

        public String agent_code { get; set; } 
        //设备纳税人识别号
        public String device_tax_id { get; set; }

         public String invite_code { get; set; } 



    }
    public class Detail
    {
        /// <summary>
        /// co_id is an integer here, but ReqCollect and ReqMessage send it as a string, so callers
        /// must convert it.
        /// </summary>
        public Int32 co_id { get; set; }
        public String qr_code { get; set; }
    }
    public class RespRegister
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息
        public Detail details { get; set; }//信息明细


    }
}
