/*
 * Response shape for a key-value query: a code and message, plus one key/value pair in details.
 */
using System;

namespace Model.api.RespKvQuery
{
    public class Detail
    {
        public String k { get; set; }
        public String v { get; set; }
    }
    public class RespKvQuery
    {
        
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息
        public Detail details { get; set; }//信息明细

    }
}
