using System;


namespace Elledex.Convention.Models
{
    /// <summary>
    /// 用户设置项目
    /// </summary>
    public class UserSettingItem
    {
        /// <summary>
        /// 项目编码
        /// </summary>
        public string ItemKey { get; set; }
        /// <summary>
        /// 项目展示名称
        /// </summary>
        public string ItemDisplayName { get; set; }

        /// <summary>
        /// 项目说明
        /// </summary>
        public string ItemComment { get; set; }
        /// <summary>
        /// 项目值（相当于字典，内容较长时，将由调用者自己分析）
        /// </summary>
        public string ItemValue { get; set; }
        /// <summary>
        /// 设置项目分类
        /// </summary>
        public string ItemCategory { get; set; }
        /// <summary>
        /// 当前设置项目所属的应用程序版本
        /// </summary>
        public string AppVersion { get; set; }
        /// <summary>
        /// 是否已删除，默认为1
        /// 0 表示已删除，不可用
        /// 1 表示未删除
        /// </summary>
        public long Disabled { get; set; }
        /// <summary>
        /// 删除时间
        /// </summary>
        public DateTime? DisabledTime { get; set; }
        /// <summary>
        /// 默认可展示
        /// 0表示不可展示
        /// 1表示展示
        /// </summary>
        public long Display { get; set; }
        /// <summary>
        /// 展示顺序
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
