using System;
using System.IO;

namespace common
{
    public class config
    {
        /// <summary>
        /// The value of key from the key=value lines of config.ini in the program's folder; "" when the file or the key is missing.
        /// </summary>
        public static string Read(string key, bool trim)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");
            if (!File.Exists(file))
            {
                return "";
            }
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim() == key)
                {
                    string v = line.Substring(eq + 1);
                    return trim ? v.Trim() : v;
                }
            }
            return "";
        }
    }
}
