namespace Elledex.Convention.Models
{
    /// <summary>
    /// 药敏结果模型
    /// </summary>
    public class CaseTestResultModel
    {
        /// <summary>
        /// 获取或设置抗菌药物编码
        /// </summary>
        public string AntibioticCode { get; set; }

        /// <summary>
        /// 获取或设置抗菌药物名称
        /// </summary>
        public string AntibioticCnName { get; set; }

        /// <summary>
        /// 获取或设置试验方法 MIC/DISK
        /// </summary>
        public TestMethod? Method { get; set; }

        /// <summary>
        /// 获取或设置字段编号
        /// </summary>
        public string FieldCode { get; set; }

        /// <summary>
        /// 获取或设置字段名字
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 获取或设置测试值
        /// </summary>
        public string TestValue { get; set; }

        /// <summary>
        /// 获取或设置测试结果
        /// </summary>
        public string TestResult { get; set; }

        /// <summary>
        /// 获取或设置仪器型号
        /// </summary>
        public string Instrument { get; set; }

        /// <summary>
        /// 获取或设置卡号
        /// </summary>
        public string CardModel { get; set; }
    }
}
