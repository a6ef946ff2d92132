/*
 * Request and response shapes for a collect call: the request pairs a task id and a data string
 * with a status, the device MAC address and a match flag.
 */
using System;

namespace Model.api.collect
{
    public class ReqCollect
    {
        public String ver { get; set; }
        public String co_id { get; set; } 
        public Int32 task_id { get; set; } 
        public String data { get; set; }

        public Int32 status { get; set; }
        public String mac_address { get; set; }//MAC地址

        public Int32 match_success { get; set; }
    }
    public class RespCollect
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息

    }
}
