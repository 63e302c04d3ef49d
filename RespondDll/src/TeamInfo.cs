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

    /// <summary>
    /// The receiver that a round listens to.
    /// </summary>
    public enum ResponderType
    {
        有线,
        无线,
        HID,
        SW_HID
    }

    /// <summary>
    /// How a round runs; 抢答模式 in 系统设置 holds its number.
    /// </summary>
    public enum RespondType
    {
        普通 = 0,
        犯规无语音 = 1,
        犯规有语音 = 2,
        雷达 = 3
    }

}
