using System;
using System.IO;

namespace DataClass
{
    /// <summary>
    /// Settings of the program, read from the INI file Config.ini beside it.
    /// </summary>
    public class Class_Function
    {
        public static string IniPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini"); }
        }

        /// <summary>
        /// The value of key in [section], or defaultvalue when the file, the section or the key is missing.
        /// </summary>
        public static string ReadIniStr(string section, string key, string defaultvalue)
        {
            if (!File.Exists(IniPath))
            {
                return defaultvalue;
            }
            string current = "";
            foreach (string raw in File.ReadAllLines(IniPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (current == section && equals > 0 && line.Substring(0, equals).Trim() == key)
                {
                    return line.Substring(equals + 1).Trim();
                }
            }
            return defaultvalue;
        }

        public static bool ReadIniBool(string section, string key, string defaultvalue)
        {
            return bool.Parse(ReadIniStr(section, key, defaultvalue));
        }
    }
}
