/*
 * Request and response shapes for polling messages. RespMessage uses message_type to say whether
 * details hold a subscription, a payment or nothing. Detail adds two read-only properties that
 * join address with phone, and bank name with account, for display.
 */
using System;

namespace Model.api.message
{
    public class ReqMessage
    {
        public String ver { get; set; }
        public String co_id { get; set; }
        
    }
    public class Notice
    {
        public String title { get; set; }//标题(可为空)
        public String content { get; set; }//内容(不可为空)
        public String ctime { get; set; }//发布时间
    }
    public class Pay
    {
        public String order_id { get; set; }//外部订单号(不可为空)

        public Int32 succeed { get; set; }//0:下载失败;1:下载成功

        public String title { get; set; }//标题(可为空)

        public String content { get; set; }//内容(不可为空)

        public String ctime { get; set; }//下载时间
    }
    public class Detail
    {
        public Int32 task_id { get; set; }
        public String co_name { get; set; }
        public String tax_id { get; set; }
        public Int32 amount { get; set; }
        public String address { get; set; }//地址

        public String mobile { get; set; }//电话

        public String bank_name { get; set; }//银行名称

        public String bank_account { get; set; }//账号

       

        public Notice notice { get; set; }

        public Pay pay { get; set; }

        /// <summary>
        /// Joins the two values with one space. A null part becomes empty text in C# concatenation,
        /// so the result is never null; for example, address "A" with a null mobile gives "A ".
        /// </summary>
        public String showAddress
        {
            get
            {
               return address +" "+mobile;
            }
        }

        /// <summary>
        /// Built the same way as showAddress; bank name "B" and account "123" give "B 123".
        /// </summary>
        public String showBank
        {
            get
            {
                return bank_name + " " + bank_account;
            }
        }
    }
    public class RespMessage
    {
        public Int32 code { get; set; }
        public String msg { get; set; }

        public Int32 message_type { get; set; }//1:订阅;2:支付;0:空

        public Detail details { get; set; }    
    }
}
