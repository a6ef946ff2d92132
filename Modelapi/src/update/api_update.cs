/*
 * Request and response shapes for checking updates: the request sends the current version, and the
 * response says whether an update is needed, its type, the latest version and an update XML
 * string.
 */
using System;

namespace Model.api.update
{
    public class ReqCheckUpdate
    {
        public String sid { get; set; }
        public String current_version { get; set; }
        public String content { get; set; }
    }
    public class Detail
    {
        public Boolean need_update { get; set; }
        public Int32 update_type { get; set; }
        public String last_version { get; set; }
        public String update_xml { get; set; }
    }
    public class RespCheckUpdate
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息
        public Detail details { get; set; }//信息明细

    }
}
