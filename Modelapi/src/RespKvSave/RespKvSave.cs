/*
 * Response shape for a key-value save, carrying only a code and message.
 */
using System;

namespace Model.api.RespKvSave
{
    public class RespKvSave
    {
       
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息

    }
}
