/*
 * Request and response shapes for changing a phone number: the request sends the current phone and
 * its SMS code together with the new phone and its SMS code.
 */
using System;

namespace Model.api.change_phone
{
    public class ReqChangePhone
    {
        public String sid { get; set; }
        public String phone { get; set; }
        public String sms_code { get; set; }
        public String phone_new { get; set; }
        public String sms_code_new { get; set; }

    }

    public class RespChangePhone
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息

    }
}
