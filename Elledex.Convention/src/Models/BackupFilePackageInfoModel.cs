using System;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 备份文件包描述信息
    /// </summary>
    public class BackupFilePackageInfoModel
    {
        /// <summary>
        /// 软件标识
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// 软件类型
        /// </summary>
        public string AppType { get; set; }

        /// <summary>
        /// 软件版本
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// 用户数据版本
        /// </summary>
        public string UserDataVersion { get; set; }

        /// <summary>
        /// 获取或设置用户编号
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 获取或设置用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 获取或设置备份时间
        /// </summary>
        public DateTime BackupTime { get; set; }
    }
}
