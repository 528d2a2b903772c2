using Newtonsoft.Json;

namespace Elledex.Convention.Models.Log
{
    /// <summary>
    /// Summary of one data row's identifying fields and the cell messages for it.
    /// </summary>
    public class WhoRowLog
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowNumber { get; set; }

        /// <summary>
        /// 病历号
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 标本号
        /// </summary>
        public string SpecNum { get; set; }

        /// <summary>
        /// 标本类型
        /// </summary>
        public string SpecType { get; set; }

        /// <summary>
        /// 标本日期
        /// </summary>
        public string SpecDate { get; set; }

        /// <summary>
        /// 病原菌
        /// </summary>
        public string Organism { get; set; }

        /// <summary>
        /// 是否有效
        /// </summary>
        public bool IsValid { get; set; }

        [JsonProperty]
        public WhoCellLogCollection Logs { get; set; }

        /// <summary>
        /// Fixed Chinese labels. Null fields show as empty text.
        /// </summary>
        public string Description { get { return string.Format("病历号：{0}；姓名：{1}；标本号：{2}；标本类型：{3}；标本日期：{4}；细菌：{5}", PatientId, Name, SpecNum, SpecType, SpecDate, Organism); } }

        /// <summary>
        /// 返回此行的相关描述摘要
        /// </summary>
        /// <returns>此行的相关描述摘要</returns>
        public override string ToString()
        {
            return this.Description;
        }
    }
}
