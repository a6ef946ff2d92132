using System;
using System.IO;

namespace common
{
    public class LogHelper
    {
        private static readonly object locker = new object();

        /// <summary>
        /// Appends the message, after its date and time, as one line to log/yyyyMMdd.log in the program's folder.
        /// </summary>
        public static void WriteLog(string msg)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            lock (locker)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + msg + Environment.NewLine);
            }
        }
    }
}
