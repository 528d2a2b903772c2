using System;

namespace Elledex.LisDataResolver.Models
{
    /// <summary>
    /// LIS数据转换器注册信息
    /// </summary>
    public class LisDataResolverInfo
    {
        /// <summary>
        /// 标识
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 公司
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 作者
        /// </summary>
        public string Authors { get; set; }

        /// <summary>
        /// 数据版本
        /// </summary>
        public string[] DataVersions { get; set; }

        /// <summary>
        /// 默认分隔符
        /// </summary>
        public string Delimiter { get; set; } = "\t";
    }
}
