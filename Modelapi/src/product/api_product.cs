/*
 * Request and response shapes for listing products; the response holds a list of product details,
 * each with an id, name, price text, sort order, a checked flag and a QR code.
 */
using System;
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace Model.api.product
{
    public class ReqProduct
    {
        public String sid { get; set; }
    }

    public class Detail
    {
        public Int32 product_id { get; set; }
        public String product_name { get; set; }

        public String price { get; set; }

        public Int32 sort { get; set; }

        /// <summary>
        /// The JSON field is named checked, which is a C# keyword, so RestSharp is told to map that
        /// field onto the property check.
        /// </summary>
        [DeserializeAs(Name = "checked")]
        public Int32 check { get; set; }

        public String qrcode { get; set; }
    }
    public class RespProduct
    {
        public Int32 code { get; set; }// 信息码
        public String msg { get; set; } //错误信息
        public List<Detail> details { get; set; }//信息明细
    }
}
