using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// The methods return int codes and the user comes back through an out parameter. The meaning
    /// of each code is set by the implementation.
    /// </summary>
    public interface IAccountService
    {
        /// <summary>
        /// 用户登录。
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="user">用户</param>
        /// <returns>登录是否成功</returns>
        int Login(string userName, string password, out UserModel user);

        /// <summary>
        /// 根据用户ID修改指定用户的密码。
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="oldPassword">旧密码</param>
        /// <param name="newPassword">新密码</param>
        /// <returns></returns>
        int ChangePasswordByUserId(long userId, string oldPassword, string newPassword);

        /// <summary>
        /// 根据用户名修改指定用户的密码。
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="oldPassword">旧密码</param>
        /// <param name="newPassword">新密码</param>
        /// <returns></returns>
        int ChangePasswordByUserName(string userName, string oldPassword, string newPassword);
    }
}
