/*
 * Keeps IndexMap entries in a dictionary by their key and serializes the whole set as records
 * joined by '|', each record in IndexMap's ';' format.
 */
using System;
using System.Collections.Generic;

namespace business
{
    public class MapConfig
    {
        private Dictionary<string, IndexMap> dics = new Dictionary<string, IndexMap>();
        public IndexMap GetMap(string key)
        {
            if (this.dics.ContainsKey(key))
            {
                return this.dics[key];
            }
            return null;
        }

        public void AddMap(IndexMap mp)
        {
            // A duplicate key is ignored, so the first map added for a window name and amount is
            // kept.
            if (!this.dics.ContainsKey(mp.key))
            {
                this.dics.Add(mp.key, mp);
            }
        }

        public void Load(string s)
        {
            // An empty string loads nothing; otherwise every '|'-separated piece becomes one map.
            if (s == "")
            {
                return;
            }
            string[] spl = s.Split('|');
            for (int i = 0; i < spl.Length; i++)
            {
                IndexMap x = new IndexMap();
                x.FromConfig(spl[i]);
                // Dictionary.Add throws ArgumentException when two records share a window name and
                // amount, leaving the earlier records loaded.
                this.dics.Add(x.key, x);
            }
        }

        public string ToConfig()//保存数据
        {
            string conf = "";
            foreach (KeyValuePair<string, IndexMap> item in this.dics)
            {
                conf = conf + item.Value.ToConfig() + "|";
            }
            // Removes the trailing separator; e.g. two maps give "A;1;2;3|B;5;6;7".
            conf = conf.TrimEnd('|');
            return conf;
        }
    }
}
