namespace Elledex.Convention.Models
{
    /// <summary>
    /// 折点
    /// </summary>
    public class BreakPoint
    {
        /// <summary>
        /// 折点-关键码
        /// </summary>
        public string Key
        {
            get
            {
                // Drug code and test method are not part of the key, so breakpoints for different
                // drugs on the same WhoCode, organism and specimen share one key. A null part
                // concatenates as an empty string.
                return this.WhoCode + "_" + this.Organism + "_" + this.Specimen;
            }
        }

        /// <summary>
        /// 获取或设置编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 获取或设置所属折点指南
        /// </summary>
        public string Guideline { get; set; }

        /// <summary>
        /// 获取或设置试验方法
        /// </summary>
        public TestMethod TestMethod { get; set; }

        /// <summary>
        /// 获取或设置抗生素编号
        /// </summary>
        public string DrugCode { get; set; }

        /// <summary>
        /// 获取或设置WHO菌株编号
        /// </summary>
        public string WhoCode { get; set; }

        /// <summary>
        /// 获取或设置菌株
        /// </summary>
        public string Organism { get; set; }

        /// <summary>
        /// 获取或设置标本
        /// </summary>
        public string Specimen { get; set; }

        /// <summary>
        /// 获取或设置显示顺序值
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// 获取或设置折点类型
        /// </summary>
        public BreakPointType Type { get; set; }

        /// <summary>
        /// 折点范围是否具备值
        /// </summary>
        public bool HasValue
        {
            // True when either bound is present; a breakpoint with only S or only R still counts
            // as having a value.
            get { return this.SValue != null || this.RValue != null; }
        }

        /// <summary>
        /// 获取或设置 S 值
        /// </summary>
        public double? SValue { get; set; }

        /// <summary>
        /// 获取或设置 R 值
        /// </summary>
        public double? RValue { get; set; }

        /// <summary>
        /// 获取或设置备注
        /// </summary>
        public string Comment { get; set; }
    }
}
