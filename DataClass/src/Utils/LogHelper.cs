/*
 * Writes each message, or an exception's full text, as one timestamped line appended to log.txt in
 * the program's base directory. A shared static lock keeps lines written from several threads from
 * interleaving.
 */
using System;
using System.IO;

namespace DataClass.Utils
{
    /// <summary>
    /// Appends dated lines to log.txt beside the program.
    /// </summary>
    public class LogHelper
    {
        static readonly object gate = new object();

        public static void AppendLog(Exception ex)
        {
            AppendLog(ex.ToString());
        }

        public static void AppendLog(string text)
        {
            lock (gate)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine);
            }
        }
    }
}
