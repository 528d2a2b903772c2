namespace Elledex.Convention.Models
{
    /// <summary>
    /// PAT_TYPE字段枚举值
    /// </summary>
    public class PatTypeCodes
    {
        /// <summary>
        /// 初诊
        /// </summary>
        public const string New = "new";

        /// <summary>
        /// 儿童
        /// </summary>
        public const string Ped = "ped";

        /// <summary>
        /// 成人
        /// </summary>
        public const string Adu = "adu";

        /// <summary>
        /// 老年
        /// </summary>
        public const string Ger = "ger";

        /// <summary>
        /// 其它
        /// </summary>
        public const string Oth = "oth";

        /// <summary>
        /// 未知
        /// </summary>
        public const string Unk = "unk";
    }
}
