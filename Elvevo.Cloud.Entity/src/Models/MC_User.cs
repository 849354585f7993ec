/*
 * User account within a company, linked to a role, an organization and the user who created it. It
 * holds contact and login details, an int Credit and a picture string. RoleType is not stored with
 * the row and has to be filled in by code after loading.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    /// <summary>
    /// 用户
    /// </summary>
    public class MC_User
    {
        public Guid UserId { get; set; }
        public Guid CompanyId { get; set; }
        public Guid RoleId { get; set; }
        public Guid OrganizaId { get; set; }
        public Guid CreateUserId { get; set; }
        public string Email { get; set; }
        public string Pwd { get; set; }
        public string FullName { get; set; }
        public int Credit { get; set; }
        public string Phone { get; set; }
        public string LoginIp { get; set; }
        public string Pic { get; set; }
        public bool IsLogin { get; set; }
        /// <summary>
        /// LoginTime is nullable, so a user row can exist with no login time recorded.
        /// </summary>
        public DateTime? LoginTime { get; set; }
        /// <summary>
        /// 角色类型（取自所属角色的Type，见RoleType）
        /// </summary>
        [NotMapped]
        public int RoleType { get; set; }
        /// <summary>
        /// Because RoleType above is [NotMapped], it is 0 on a freshly loaded user until code sets
        /// it, and 0 matches no RoleType enum member, whose values run from 1 to 4.
        /// </summary>
        public bool IsDelete { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// The ten ExtenKey strings are [NotMapped] and exist only in memory.
        /// </summary>
        [NotMapped]
        public string ExtenKey1 { get; set; }
        [NotMapped]
        public string ExtenKey2 { get; set; }
        [NotMapped]
        public string ExtenKey3 { get; set; }
        [NotMapped]
        public string ExtenKey4 { get; set; }
        [NotMapped]
        public string ExtenKey5 { get; set; }
        [NotMapped]
        public string ExtenKey6 { get; set; }
        [NotMapped]
        public string ExtenKey7 { get; set; }
        [NotMapped]
        public string ExtenKey8 { get; set; }
        [NotMapped]
        public string ExtenKey9 { get; set; }
        [NotMapped]
        public string ExtenKey10 { get; set; }
    }
}
