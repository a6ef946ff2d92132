/*
 * Holds four labelled request header values. Each headerItem pairs a header name with its text.
 * The header constructor gives all four items fixed x-api names and empty text, and the Set
 * methods replace them later.
 */
using System;

namespace Model.api.header
{
    public class headerItem
    {
        public headerItem(String lbl, String txt)
        {
            Label = lbl;
            Text = txt;
        }
        public String Label { get; set; }
        public String Text { get; set; }
    }

    public class header
    {
        public headerItem sid { get; set; }
        public headerItem ver { get; set; }
        public headerItem timestamp { get; set; }
        public headerItem signdata { get; set; }

        /// <summary>
        /// Starting every item with empty text means no property is null after construction, so
        /// Label and Text can be read before any value is set.
        /// </summary>
        public header()
        {
            SetSid("x-api-sid", "");
            SetVer("x-api-ver", "");
            SetTimestamp("x-api-timestamp", "");
            SetSigndata("x-api-signdata", "");

        }
        /// <summary>
        /// Each setter swaps in a new headerItem instead of editing the old one, so any earlier
        /// reference keeps its old label and text.
        /// </summary>
        public void SetSid(String label, string text)
        {
            sid = new headerItem(label, text);
        }
        public void SetVer(String label, string text)
        {
            ver = new headerItem(label, text);
        }
        public void SetTimestamp(String label, string text)
        {
            timestamp = new headerItem(label, text);
        }
        public void SetSigndata(String label, string text)
        {
            signdata = new headerItem(label, text);
        }
    }

}
