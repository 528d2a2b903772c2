using System;


namespace Elledex.Convention.Models
{
    /// <summary>
    /// The current user's identity and login time.
    /// </summary>
    public class UserModel
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 用户全名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 是否新用户
        /// </summary>
        public bool Initialized { get; set; }
        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime LoginTime { get; set; }
    }
}
