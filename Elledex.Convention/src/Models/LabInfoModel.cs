namespace Elledex.Convention.Models
{
    /// <summary>
    /// 医院信息
    /// </summary>
    public class LabInfoModel
    {
        /// <summary>
        /// 获取或设置标识
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 获取或设置医院编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 获取或设置医院简称
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// 获取或设置医院全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 获取或设置国家编码
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// 获取或设置省份编码
        /// </summary>
        public string ProvinceCode { get; set; }

        /// <summary>
        /// 获取或设置城市编码
        /// </summary>
        public string CityCode { get; set; }

        /// <summary>
        /// 获取或设置区县编码
        /// </summary>
        public string CountyCode { get; set; }

        /// <summary>
        /// 获取或设置 LIS 插件名
        /// </summary>
        public string LisPluginName { get; set; }

        /// <summary>
        /// 获取或设置仪器插件名
        /// </summary>
        public string InsPluginName { get; set; }

        /// <summary>
        /// 获取或设置指南代码
        /// </summary>
        public string GuidelineCode { get; set; }
    }
}
