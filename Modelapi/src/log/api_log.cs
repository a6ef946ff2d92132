/*
 * Request and response shapes for submitting a run log tagged with a version string; the response
 * carries only a code and message.
 */
using System;

namespace Model.api.log
{
    public class ReqLog
    {
        public String ver { get; set; }
        public String log { get; set; }//用json格式传递本次运行产生的数据,例:{plugin1ver:xx,plugin1action1:xx,plugin1action2:xx,plugin2ver:xx} 字符数上线512
    }

    public class RespLog
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息

    }
}
