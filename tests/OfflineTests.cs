/*
 * Checks client pieces that need no server reply: index maps parsed from and written back to their
 * config string, the HMAC-SHA1 signing helper, and validity built from a login's expiry. The class
 * belongs to the "static options" collection because SyncValidInfo changes shared static state.
 */
using business;
using System;
using Xunit;

namespace tests
{
    [Collection("static options")]
    public class OfflineTests
    {
        [Fact]
        public void MapConfigLoadsFindsAddsAndWritesBack()
        {
            // Maps are split by | and fields by ;. The first two fields form the key window_index,
            // and index fields that are not given read as "".
            string conf = "开具增值税普通发票;1;3;4;5;6|Form1;2;7;8";
            var maps = new MapConfig();
            maps.Load(conf);

            IndexMap full = maps.GetMap("开具增值税普通发票_1");
            Assert.Equal("3", full.co_name_index);
            Assert.Equal("6", full.bank_index);
            Assert.Equal("", maps.GetMap("Form1_2").address_index);
            Assert.Null(maps.GetMap("Form1_1"));
            Assert.Equal(conf, maps.ToConfig());

            var added = new IndexMap();
            added.FromConfig("Form2;3;1;2");
            maps.AddMap(added);
            Assert.Same(added, maps.GetMap("Form2_3"));
            Assert.Equal(conf + "|Form2;3;1;2", maps.ToConfig());
        }

        [Fact]
        public void ShaGivesTheHmacSha1Hex()
        {
            Assert.Equal("de7c9b85b8b78aa6bc8a7a36f70a90701c9db4d9",
                sign.SHA("The quick brown fox jumps over the lazy dog", "key"));
        }

        [Fact]
        public void ValidInfoFromLoginGivesLocalExpiry()
        {
            // 86400 seconds after the Unix epoch is 1970-01-02 UTC, compared in local time; an
            // expiry that is not a number gives roughly now.
            SysOption.SyncValidInfo("86400", 3);
            Assert.Equal(TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 2)), SysOption.ValidInfo.details.Expiry_date);
            Assert.Equal(3, SysOption.ValidInfo.details.valid_days);

            SysOption.SyncValidInfo("soon", 0);
            Assert.True(Math.Abs((SysOption.ValidInfo.details.Expiry_date - DateTime.Now).TotalSeconds) < 5);
        }
    }
}
