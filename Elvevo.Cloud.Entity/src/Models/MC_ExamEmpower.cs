/*
 * Holds one record linking an exam to a company and to another object, as plain auto-properties
 * with no logic or checks. A DataAnnotations-aware mapper maps the value-typed members to columns
 * and skips the ten string extension slots.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Elvevo.Cloud.Entity.Models
{
	public class MC_ExamEmpower
	{
		public Guid ExamEmpowerId
		{
			get;
			set;
		}

		public Guid CompanyId
		{
			get;
			set;
		}

		public Guid ExamId
		{
			get;
			set;
		}

		public Guid ObjectId
		{
			get;
			set;
		}

		public int Type
		{
			get;
			set;
		}

		public int State
		{
			get;
			set;
		}

		public bool IsDistribution
		{
			get;
			set;
		}

		public bool IsDelete
		{
			get;
			set;
		}

		/// <summary>
		/// Both timestamps are non-nullable DateTime, so an instance never given one holds
		/// DateTime.MinValue, not null.
		/// </summary>
		public DateTime CreateTime
		{
			get;
			set;
		}

		public DateTime UpdateTime
		{
			get;
			set;
		}

		/// <summary>
		/// NotMapped on ExtenKey1 to ExtenKey10 keeps them out of the store, so values set here
		/// live only on the in-memory object.
		/// </summary>
		[NotMapped]
		public string ExtenKey1
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey2
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey3
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey4
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey5
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey6
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey7
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey8
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey9
		{
			get;
			set;
		}

		[NotMapped]
		public string ExtenKey10
		{
			get;
			set;
		}
	}
}
