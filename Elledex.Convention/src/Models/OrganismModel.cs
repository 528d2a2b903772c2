namespace Elledex.Convention.Models
{
    /// <summary>
    /// Organism record; the genus code and group code are also used as match keys by the rule
    /// models.
    /// </summary>
    public class OrganismModel : IOrganismModel
    {
        /// <summary>
        /// 唯一编码
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 病原体代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 病原体名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 病原体名称（当地语言）
        /// </summary>
        public string LocalName { get; set; }

        /// <summary>
        /// 病原体展示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 病原体类型
        /// </summary>
        public string OrgType { get; set; }

        /// <summary>
        /// 病原体分组
        /// </summary>
        public string OrgGroup { get; set; }

        /// <summary>
        /// 病原体分组
        /// </summary>
        public string OrgGroupName { get; set; }

        /// <summary>
        /// 病原体分组
        /// </summary>
        public string OrgGroupLocalName { get; set; }

        /// <summary>
        /// 病原体子分组
        /// </summary>
        public string OrgSubGroup { get; set; }

        /// <summary>
        /// 病原体属/class代码
        /// </summary>
        public string OrgGenusCode { get; set; }

        /// <summary>
        /// 病原体属/class
        /// </summary>
        public string OrgGenusName { get; set; }

        /// <summary>
        /// 病原体属/class（当地语言）
        /// </summary>
        public string OrgGenusLocalName { get; set; }

        /// <summary>
        /// 按照CAMS的分类（若存在）
        /// </summary>
        public string CamsGroup { get; set; }

        /// <summary>
        /// 按照CAMS的分类名称
        /// </summary>
        public string CamsGroupName { get; set; }
    }
}
