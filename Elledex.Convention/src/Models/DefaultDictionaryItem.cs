namespace Elledex.Convention.Models
{
    /// <summary>
    /// 默认词典项目
    /// </summary>
    public class DefaultDictionaryItem : IDictionaryItem
    {
        /// <summary>
        /// 初始化新实例
        /// </summary>
        public DefaultDictionaryItem()
        {
        }

        /// <summary>
        /// 初始化新实例
        /// </summary>
        public DefaultDictionaryItem(string aCode)
        {
            // With only a code, Name takes the same value, so DisplayName shows it twice, as in "X
            // - X".
            this.Code = aCode;
            this.Name = aCode;
        }

        /// <summary>
        /// 初始化新实例
        /// </summary>
        public DefaultDictionaryItem(string aCode, string aName)
        {
            this.Code = aCode;
            this.Name = aName;
        }

        /// <summary>
        /// 初始化新实例
        /// </summary>
        public DefaultDictionaryItem(long aInnerCode, string aCode, string aName, string aComment)
        {
            // InnerCode is set only by this constructor. The other constructors leave it null.
            this.InnerCode = aInnerCode;
            this.Code = aCode;
            this.Name = aName;
            this.Comment = aComment;
        }

        /// <summary>
        /// 内部代码
        /// </summary>
        public long? InnerCode { get; set; }

        /// <summary>
        /// 外部代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 中文名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 获取带有编号的名称
        /// </summary>
        public string DisplayName
        {
            get
            {
                // A null Code or Name concatenates as empty, which still leaves the " - "
                // separator.
                return this.Code + " - " + this.Name;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
