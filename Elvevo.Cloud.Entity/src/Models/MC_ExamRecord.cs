/*
 * Holds one user's attempt result for an exam within a company: a duration, answer, pass and error
 * counts, a score, a state code and a pass flag. The class only stores these values; nothing in it
 * derives Score or IsPass from the counts, so any link between them comes from the code that fills
 * the record.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Elvevo.Cloud.Entity.Models
{
	public class MC_ExamRecord
	{
		/// <summary>
		/// Left unassigned, this key stays Guid.Empty, as do the other Guid ids below.
		/// </summary>
		public Guid ExamRecordId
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

		public Guid UserId
		{
			get;
			set;
		}

		public int Duration
		{
			get;
			set;
		}

		public int AnswerCount
		{
			get;
			set;
		}

		public int PassCount
		{
			get;
			set;
		}

		public int ErrorCount
		{
			get;
			set;
		}

		public int Score
		{
			get;
			set;
		}

		public int State
		{
			get;
			set;
		}

		public bool IsPass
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
		/// Non-nullable, so an unset time reads as DateTime.MinValue rather than null.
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
		/// The ten ExtenKey strings are NotMapped, so they are neither saved nor loaded and start
		/// as null.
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
