/*
 * Manages user accounts: syncing with an email uniqueness check, login stamps, password reset and
 * change, profile edits, lookups and a filtered page list. Each method opens its own context.
 * Results for display get RoleType filled through FillRoleTypeAsync, which reads the user's role
 * row in the same context. Password values are compared and stored exactly as received, except in
 * the reset, which creates and hashes the new value itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 用户。RoleType 取自所属角色的 Type；密码按收到的（已 MD5）比对和保存。
    /// 分页参数："where" 邮箱或姓名关键字，"organizaId" 组织，"childIds" 下级组织（主管），"salerId" 创建人（业务员）。
    /// </summary>
    public class MC_UserCore : CoreBase, IMC_UserCore
    {
        /// <summary>
        /// Returns -1 when an email clash is found, -999999 when anything throws, and otherwise the
        /// result of SynchrAsync.
        /// </summary>
        public async Task<int> SynchrDataAsync(List<MC_User> list)
        {
            try
            {
                using (var context = new Elvevo_Cloud_BaseContext())
                {
                    foreach (var item in list)
                    {
                        // The clash check compares each incoming email with stored live users that
                        // have a different UserId. It runs before SynchrAsync, so the first clash
                        // stops the call and nothing is written. Entries inside the same list are
                        // not compared with each other.
                        if (await context.MC_User.AnyAsync(u => u.Email == item.Email && u.UserId != item.UserId && !u.IsDelete))
                            return -1;
                    }
                }
                return await SynchrAsync(list, "CompanyId");
            }
            catch (Exception ex)
            {
                Log.WriteLogByError("同步用户失败：", ex);
                // The error is logged and swallowed, so callers see only this number and no
                // exception.
                return -999999;
            }
        }

        public async Task<int> UpdateLoginIPAsync(List<MC_User> list)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                foreach (var item in list)
                {
                    // FindAsync looks up the row by key without the IsDelete check. Unknown ids
                    // are skipped, so the returned count covers only the users that were found.
                    var user = await context.MC_User.FindAsync(item.UserId);
                    if (user == null)
                        continue;
                    user.LoginIp = item.LoginIp;
                    user.LoginTime = item.LoginTime;
                    user.IsLogin = true;
                }
                return await context.SaveChangesAsync();
            }
        }

        public async Task<string> ResetPwdAsync(Guid userId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var user = await context.MC_User.FirstOrDefaultAsync(u => u.UserId == userId && !u.IsDelete);
                if (user == null)
                    return null;
                // The upper bound of Next is exclusive, so the new password is always six digits,
                // from 100000 to 999999.
                string newPwd = Random.Shared.Next(100000, 1000000).ToString();
                // Only the hash from Utils.MD5 is stored. The plain digits are returned once to
                // the caller and are not kept anywhere here.
                user.Pwd = Utils.MD5(newPwd);
                user.UpdateTime = DateTime.Now;
                await context.SaveChangesAsync();
                return newPwd;
            }
        }

        /// <summary>
        /// Identical to GetDataTotalByPageAsync, which does the work.
        /// </summary>
        public Task<(List<MC_User>, int)> GetDataListByPageAsync(Guid companyId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            return GetDataTotalByPageAsync(companyId, param, pageSize, pageIndex);
        }

        public async Task<(List<MC_User>, int)> GetDataTotalByPageAsync(Guid companyId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = context.MC_User.Where(u => u.CompanyId == companyId && !u.IsDelete);
                string where = ParamString(param, "where");
                // The text filter matches either email or full name, and the id filters that
                // follow are combined with it by AND. Both "organizaId" and "childIds" filter on
                // OrganizaId, so when both are given a user must be in both lists.
                if (where != null)
                    query = query.Where(u => u.Email.Contains(where) || u.FullName.Contains(where));
                var organizaIds = ParamIds(param, "organizaId");
                if (organizaIds != null)
                    query = query.Where(u => organizaIds.Contains(u.OrganizaId));
                var childIds = ParamIds(param, "childIds");
                if (childIds != null)
                    query = query.Where(u => childIds.Contains(u.OrganizaId));
                var salerIds = ParamIds(param, "salerId");
                if (salerIds != null)
                    query = query.Where(u => salerIds.Contains(u.CreateUserId));
                var (users, total) = await PageAsync(query.OrderByDescending(u => u.CreateTime), pageSize, pageIndex);
                // Passwords are blanked only on the returned objects. Nothing is saved after this
                // point, so the stored values stay the same.
                foreach (var user in users)
                    user.Pwd = "";
                await FillRoleTypeAsync(context, users);
                return (users, total);
            }
        }

        public Task<int> DeleteDataAsync(Guid companyId, Guid[] ids)
        {
            return SoftDeleteAsync<MC_User>(ids, "CompanyId", companyId);
        }

        public async Task<MC_User> GetUserByMailAsync(string email, string pwd)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Email and the received password value must both match a live user. A wrong
                // password and an unknown email both give null.
                var user = await context.MC_User.FirstOrDefaultAsync(u => u.Email == email && u.Pwd == pwd && !u.IsDelete);
                if (user != null)
                    await FillRoleTypeAsync(context, new List<MC_User> { user });
                return user;
            }
        }

        public async Task<bool> GetUserIsExistAsync(string email)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                return await context.MC_User.AnyAsync(u => u.Email == email && !u.IsDelete);
            }
        }

        public async Task<int> UpdateInfoAsync(MC_User model)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var user = await context.MC_User.FirstOrDefaultAsync(u => u.UserId == model.UserId && !u.IsDelete);
                if (user == null)
                    return 0;
                user.FullName = model.FullName;
                user.Phone = model.Phone;
                user.Pic = model.Pic;
                user.UpdateTime = DateTime.Now;
                return await context.SaveChangesAsync();
            }
        }

        public async Task<int> UpdatePwdAsync(Guid userId, string oldPwd, string newPwd)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var user = await context.MC_User.FirstOrDefaultAsync(u => u.UserId == userId && u.Pwd == oldPwd && !u.IsDelete);
                if (user == null)
                    return -1;
                // The new value is stored as given, with no hashing here. -1 means the user was
                // not found or the old password did not match.
                user.Pwd = newPwd;
                user.UpdateTime = DateTime.Now;
                return await context.SaveChangesAsync();
            }
        }

        public async Task<MC_User> GetUserInfoAsync(Guid userId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var user = await context.MC_User.FirstOrDefaultAsync(u => u.UserId == userId && !u.IsDelete);
                if (user != null)
                    await FillRoleTypeAsync(context, new List<MC_User> { user });
                return user;
            }
        }

        private static async Task FillRoleTypeAsync(Elvevo_Cloud_BaseContext context, List<MC_User> users)
        {
            // One query serves the whole batch. Role rows are read without the IsDelete filter,
            // and a user whose RoleId has no role row gets RoleType 0.
            var roleIds = users.Select(u => u.RoleId).Distinct().ToList();
            var types = await context.MC_Role.Where(r => roleIds.Contains(r.RoleId)).ToDictionaryAsync(r => r.RoleId, r => r.Type);
            foreach (var user in users)
                user.RoleType = types.TryGetValue(user.RoleId, out int type) ? type : 0;
        }
    }
}
