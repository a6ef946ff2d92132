/*
 * Request and response shapes for an invitation call: the request sends free and free_days as
 * integers, and the response returns an invite code and a QR code in details.
 */
using System;

namespace Model.api.invit
{
    public class ReqInvit
    {

        public Int32 free { get; set; }

        public Int32 free_days { get; set; }
       
    }
    public class Detail
    {
        public String invite_code { get; set; }

        public String qr_code { get; set; }

    }

    public class RespInvit
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息
        public Detail details { get; set; }//信息明细
    }
}
