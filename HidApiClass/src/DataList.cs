namespace HidApiClass
{
    /// <summary>
    /// One display row per answer record. All fields except xuhao are kept as text.
    /// </summary>
    public class DataList
    {
        /// <summary>
        /// Integer row field. The remaining fields hold formatted strings.
        /// </summary>
        public int xuhao { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public string time { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 识别序列号
        /// </summary>
        public string biaoshi { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string state { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string beizhu { get; set; }

        /// <summary>
        /// 选手序列号
        /// </summary>
        public string xuanshouxuhao { get; set; }

        /// <summary>
        /// 选手分数
        /// </summary>
        public string score { get; set; }
    }
}
