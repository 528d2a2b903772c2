namespace Elledex.Convention.Models
{
    /// <summary>
    /// 字段识别提供器信息
    /// </summary>
    public class FieldRecognizerInfo
    {
        /// <summary>
        /// 获取或设置字段名字
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 获取或设置备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 获取或设置提供者
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Both parts empty or null give "-", and base.ToString() is returned instead. One
            // empty part still shows, as in "-Name".
            var xMessage = this.Provider + "-" + this.FieldName;
            if (xMessage == "-")
            {
                return base.ToString();
            }

            return xMessage;
        }
    }
}
