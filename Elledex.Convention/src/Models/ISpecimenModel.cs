namespace Elledex.Convention.Models
{
    /// <summary>
    /// Shape shared by specimen records: the specimen itself plus the class it belongs to.
    /// </summary>
    public interface ISpecimenModel
    {
        /// <summary>
        /// 唯一编码
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// 标本类别代码
        /// </summary>
        string ClassCode { get; set; }

        /// <summary>
        /// 标本类名
        /// </summary>
        string ClassName { get; set; }

        /// <summary>
        /// 当地语言表示的标本类名
        /// </summary>
        string ClassLocalName { get; set; }

        /// <summary>
        /// 标本类别展示名
        /// </summary>
        string ClassDisplayName { get; set; }

        /// <summary>
        /// 标本类备注
        /// </summary>
        string ClassComment { get; set; }

        /// <summary>
        /// 标本类显示顺序-1
        /// </summary>
        long ClassDisplayOrder1 { get; set; }

        /// <summary>
        /// 标本类显示顺序-2
        /// </summary>
        long? ClassDisplayOrder2 { get; set; }

        /// <summary>
        /// 标本代码
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// 标本名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 当地语言表示的标本名称
        /// </summary>
        string LocalName { get; set; }

        /// <summary>
        /// 标本展示名称
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// 标本显示顺序
        /// </summary>
        long DisplayOrder { get; set; }
    }
}
