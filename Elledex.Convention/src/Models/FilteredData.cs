using System;
using System.Data;


namespace Elledex.Convention.Models
{
    /// <summary>
    /// 标准模板过滤之后的数据
    /// </summary>
    public class FilteredData
    {
        /// <summary>
        /// 数据编号
        /// </summary>
        public Guid DataId { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// 模板哈希码（内容相关）
        /// </summary>
        public string TemplateHashCode { get; set; }

        /// <summary>
        /// 过滤之后的数据，经过列名映射之后的数据
        /// </summary>
        public DataTable Data { get; set; }
    }
}
