/*
 * Process-wide settings shared through static fields: the signing header used by ApiTool,
 * server-driven switches for auto-match and the list of tax window titles, a page text dictionary,
 * and the latest validity info. InitParams builds the header from the stored company id, then
 * loads the switches and text from the server's key-value store through KV. The UseAutoMatch and
 * TaxWindows getters call InitParams again on every access until a load succeeds. ExsitWindow
 * matches a window title against the configured list.
 */
using common;
using Model.api.header;
using Model.api.valid;
using System;
using System.Collections.Generic;

namespace business
{
    public class SysOption
    {
        public static Dictionary<string, string> WordDics;
        public static string apiver = "2.0";
        public static bool initSucceed = false;
        public static bool useAutoMatch = true;
        public static string taxWindows = "开具增值税普通发票,增值税普通发票开具,增值税专用发票开具,开具增值税专用发票,Form1税";
        public static RespValid ValidInfo;
        /// <summary>
        /// Each read before a successful load triggers InitParams, and with it three blocking
        /// server queries.
        /// </summary>
        public static bool UseAutoMatch
        {
            get
            {
                if (!initSucceed)
                {
                    InitParams();
                }
                return useAutoMatch;
            }
            set
            {
                useAutoMatch = value;
            }
        }

        public static string TaxWindows
        {
            get
            {
                if (!initSucceed)
                {
                    InitParams();
                }
                return taxWindows;
            }
            set
            {
                taxWindows = value;
            }
        }

        public static header apiHeader;
        public static header ApiHeader
        {
            get
            {
                return apiHeader;
            }
            set
            {
                apiHeader = value;
            }
        }
        /// <summary>
        ///  获取用KEY获取文字
        /// </summary>
        public static string GetPageWord(string key, string input = "")
        {
            // Falls back to input when the dictionary is not loaded or lacks the key.
            if (WordDics == null)
            {
                return input;
            }
            if (WordDics.ContainsKey(key))
            {
                return WordDics[key];
            }
            return input;
        }
        public static void InitParams()
        {
            // The header has to be built before the KV queries below, because each query is signed
            // with ApiHeader.
            SysOption.apiHeader = new header();
            SysOption.apiHeader.SetSid("x-api-sid", config.Read("co_id", true));
            SysOption.apiHeader.SetVer("x-api-ver", "2.0");
            SysOption.apiHeader.SetTimestamp("x-api-timestamp", "");

            string sys_automatch = KV.KVQuery("sys_automatch");
            // Success is judged by sys_automatch alone: an empty result, from failure or an unset
            // key, leaves initSucceed false so the next getter access queries again.
            initSucceed = sys_automatch != "";
            // Any value other than "1" turns auto-match off, including the empty string from a
            // failed query.
            SysOption.UseAutoMatch = sys_automatch == "1";
            string sys_taxwindows = KV.KVQuery("sys_taxwindows");
            // An empty result keeps the current window list.
            if (sys_taxwindows != "")
            {
                SysOption.TaxWindows = sys_taxwindows;
            }
            string dics = KV.KVQuery("page_word");
            try
            {
                // A reply that fails to deserialize is logged and leaves any earlier dictionary in
                // place.
                if (dics != "")
                {
                    WordDics = JsonHelper.JsonDeserialize<Dictionary<string, string>>(dics);
                }
            }
            catch (Exception E)
            {
                LogHelper.WriteLog("dic error:" + E.Message);
            }
        }

        public static void SyncValidInfo()
        {
            var req = new ReqValid();
            int co_id = 0;
            // A missing or non-numeric co_id parses to 0, so no request is sent and ValidInfo is
            // left unchanged.
            int.TryParse(config.Read("co_id", true), out co_id);
            req.sid = co_id;
            if (req.sid > 0)
            {
                ValidInfo = Merchant.Valid(req);
            }
        }

        public static void SyncValidInfo(string expiry_date, int valid_days)
        {
            // Builds ValidInfo locally from the given values without contacting the server.
            ValidInfo = new RespValid();
            ValidInfo.details = new Detail();
            ValidInfo.details.expiry_date = expiry_date;
            ValidInfo.details.valid_days = valid_days;
        }

        public static bool ExsitWindow(string winName)
        {
            // Each comma-separated entry matches as a prefix or a suffix of the title; e.g. entry
            // "A" matches "A - x" and "x - A" but not "x A y", and an empty entry matches every
            // title.
            string[] spl = TaxWindows.Split(',');
            for (int i = 0; i < spl.Length; i++)
            {
                if (winName.StartsWith(spl[i]) || winName.EndsWith(spl[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
