namespace Elledex.Convention.Models
{
    /// <summary>
    /// 年龄模型
    /// </summary>
    public class AgeModel
    {
        /// <summary>
        /// 原始年龄值
        /// </summary>
        public string RawAgeValue { get; set; }

        /// <summary>
        /// 年龄值
        /// </summary>
        public long? Value { get; set; }

        /// <summary>
        /// 年龄单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Value yields an empty string even when Unit is set, so a unit alone never
            // prints.
            if (!this.Value.HasValue)
            {
                return string.Empty;
            }

            // Years are the implied unit: only "y" or "Y" is dropped, so 12 with "Y" prints "12"
            // while 3 with "m" prints "3m".
            if (this.Unit == "y" || this.Unit == "Y")
            {
                return $"{this.Value}";
            }
            return $"{this.Value}{this.Unit}";
        }
    }
}
