namespace Elledex.Convention.Models
{
    /// <summary>
    /// Plain implementation of ISpecimenModel with no added behaviour.
    /// </summary>
    public class SpecimenModel : ISpecimenModel
    {
        /// <summary>
        /// 唯一编码
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 标本类别代码
        /// </summary>
        public string ClassCode { get; set; }

        /// <summary>
        /// 标本类名
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 当地语言表示的标本类名
        /// </summary>
        public string ClassLocalName { get; set; }

        /// <summary>
        /// 标本类别展示名
        /// </summary>
        public string ClassDisplayName { get; set; }

        /// <summary>
        /// 标本类备注
        /// </summary>
        public string ClassComment { get; set; }

        /// <summary>
        /// 标本类显示顺序-1
        /// </summary>
        public long ClassDisplayOrder1 { get; set; }

        /// <summary>
        /// 标本类显示顺序-2
        /// </summary>
        public long? ClassDisplayOrder2 { get; set; }

        /// <summary>
        /// 标本代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 标本名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 当地语言表示的标本名称
        /// </summary>
        public string LocalName { get; set; }

        /// <summary>
        /// 标本展示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 标本显示顺序
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
