/*
 * Request and response shapes for a validity check, where Detail turns the text Unix timestamp in
 * expiry_date into a local DateTime through Expiry_date.
 */
using System;

namespace Model.api.valid
{
    public class ReqValid
    {
        /// <summary>
        /// sid is an integer here, while the other requests in these models send sid as a string.
        /// </summary>
        public Int32 sid { get; set; } 
    }
    public class Detail
    {
        public Int32 user_type { get; set; }//用户类型(0:免费,1:付费)
        public String expiry_date { get; set; }//到期日期(Unix时间戳)

        public Int32 valid_days { get; set; }//有效天数

        /// <summary>
        /// Adds the parsed expiry_date, in seconds, to 1970-01-01 converted to local time, so
        /// "86400" gives one day after the local epoch. Text that is not a number makes Convert
        /// throw, and the getter then returns the current time.
        /// </summary>
        public DateTime Expiry_date
        {
            get
            {
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));

                try
                {
                    double d = Convert.ToDouble(this.expiry_date);
                    return startTime.AddSeconds(d);
                }
                catch (Exception)
                {
                    return DateTime.Now;
                }
                

            }
        }

    }
    public class RespValid
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息
        public Detail details { get; set; }//信息明细


    }
}
