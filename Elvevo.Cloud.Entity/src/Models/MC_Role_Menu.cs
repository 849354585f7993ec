/*
 * Holds one row linking a role to a menu within a company, with creator, a deletion flag and
 * create and update times, and no logic.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    /// <summary>
    /// Each row carries a single RoleId and MenuId, so a role with several menus needs several
    /// rows; nothing here stops duplicate pairs.
    /// </summary>
    public  class MC_Role_Menu
    {


		#region 属性

		/// <summary>
		/// 角色关联菜单表
		/// </summary>
		public Guid RoleMenuId { get; set; }
		

		/// <summary>
		/// 所属部门ID
		/// </summary>
		public Guid CompanyId { get; set; }
		

		/// <summary>
		/// 角色关联菜单
		/// </summary>
		public Guid MenuId { get; set; }
		

		/// <summary>
		/// 角色ID
		/// </summary>
		public Guid RoleId { get; set; }
		

		/// <summary>
		/// 创建人
		/// </summary>
		public Guid CreateUserId { get; set; }
		

		/// <summary>
		/// 是否删除
		/// </summary>
		public Boolean IsDelete { get; set; }
		

		/// <summary>
		/// 创建日期
		/// </summary>
		public DateTime CreateTime { get; set; }
		

		/// <summary>
		/// 修改日期
		/// </summary>
		public DateTime UpdateTime { get; set; }
		
		/// <summary>
		/// NotMapped leaves this string and the nine after it out of the database mapping, so
		/// values set on them are gone once a row is reloaded.
		/// </summary>
		[NotMapped]
		public String ExtenKey1 { get; set; }

		[NotMapped]
		public String ExtenKey2 { get; set; }

		[NotMapped]
		public String ExtenKey3 { get; set; }

		[NotMapped]
		public String ExtenKey4 { get; set; }

		[NotMapped]
		public String ExtenKey5 { get; set; }

		[NotMapped]
		public String ExtenKey6 { get; set; }

		[NotMapped]
		public String ExtenKey7 { get; set; }

		[NotMapped]
		public String ExtenKey8 { get; set; }

		[NotMapped]
		public String ExtenKey9 { get; set; }

		[NotMapped]
		public String ExtenKey10 { get; set; }
	
		#endregion

    }




}
