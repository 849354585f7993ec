/*
 * Declares user account operations: bulk sync and login IP updates from user lists, a password
 * reset, paged listings within a company, company-scoped deletion, lookup by email and password,
 * an email existence check, profile and password updates, and lookup by user id.
 */
using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Both paged reads return the page with an int beside it. The password change takes the old
    /// and new values in one call. ResetPwdAsync returns a string rather than an int, unlike the
    /// other write methods.
    /// </summary>
    public interface IMC_UserCore
    {
        /// <summary>
        /// 同步用户数据
        /// </summary>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_User> list);

        /// <summary>
        /// 更新用户登录IP
        /// </summary>
        Task<int> UpdateLoginIPAsync(System.Collections.Generic.List<MC_User> list);

        /// <summary>
        /// 重置账号密码
        /// </summary>
        Task<string> ResetPwdAsync(Guid userId);

        /// <summary>
        /// 按分页获取用户数据列表
        /// </summary>
        Task<(System.Collections.Generic.List<MC_User>, int)> GetDataListByPageAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据查询条件获取用户数据
        /// </summary>
        Task<(System.Collections.Generic.List<MC_User>, int)> GetDataTotalByPageAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据ID数组删除用户数据
        /// </summary>
        Task<int> DeleteDataAsync(Guid companyId, Guid[] ids);

        /// <summary>
        /// 根据邮箱和密码获取用户
        /// </summary>
        Task<MC_User> GetUserByMailAsync(string email, string pwd);

        /// <summary>
        /// 根据邮箱判定是否存在
        /// </summary>
        Task<bool> GetUserIsExistAsync(string email);

        /// <summary>
        /// 修改用户信息
        /// </summary>
        Task<int> UpdateInfoAsync(MC_User model);

        /// <summary>
        /// 修改用户密码
        /// </summary>
        Task<int> UpdatePwdAsync(Guid userId, string oldPwd, string newPwd);

        /// <summary>
        /// 根据用户Id获取用户信息
        /// </summary>
        Task<MC_User> GetUserInfoAsync(Guid userId);
    }
}
