/*
 * Holds one role record: its key, owning company, creator, name, a numeric type, a deletion flag
 * and create and update times, with no logic of its own.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    /// <summary>
    /// Nothing here checks values, so callers must fill the keys and times themselves.
    /// </summary>
    public  class MC_Role
    {


		#region 属性

		/// <summary>
		/// 角色表
		/// </summary>
		public Guid RoleId { get; set; }
		

		/// <summary>
		/// 所属部门
		/// </summary>
		public Guid CompanyId { get; set; }
		

		/// <summary>
		/// 创建人
		/// </summary>
		public Guid CreateUserId { get; set; }
		

		/// <summary>
		/// 名字
		/// </summary>
		public string Name { get; set; }
		

		/// <summary>
		/// 0：自定义角色 1：内置角色
		/// </summary>
		public Int32 Type { get; set; }
		

		/// <summary>
		/// 是否删除
		/// </summary>
		public Boolean IsDelete { get; set; }
		

		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime CreateTime { get; set; }
		

		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime UpdateTime { get; set; }
		
		/// <summary>
		/// NotMapped keeps this string and the nine after it out of the database mapping, so their
		/// values live only in memory.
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
