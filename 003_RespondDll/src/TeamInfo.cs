using System.Collections.Generic;
using System.IO;

namespace RespondDll
{
    public class TeamInfo
    {
        /// <summary>
        /// Its value can be -1, used by 没有抢答, so it does not work as a zero-based index.
        /// </summary>
        public RespondState respondState { set ; get ; }
        public double ts { set ; get ; }
        public System.IO.MemoryStream AudioStream { set; get; }
        public System.IO.MemoryStream AudioFanguiStream { set; get; }
        public string Str_Name
        {
            set;
            get;
        }
        public string Id
        {
            set;
            get;
        }
        public int xuhao { set; get; }
        public List<string> str_bianhao { set; get; }
        public TeamInfo()
        {
        }

    }

    /// <summary>
    /// The numeric values are fixed and start at -1, so casts to or from int depend on them.
    /// </summary>
    public enum RespondState
    {
        没有抢答 = -1,
        抢答成功 = 0,
        抢答犯规 = 1,
        抢答无效 = 2
    
    }

}
