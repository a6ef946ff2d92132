/*
 * Response shape for an SMS code request, carrying only a code and message.
 */
using System;

namespace Model.api.smscode
{
    public class RespSmscode
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息

    }
}
