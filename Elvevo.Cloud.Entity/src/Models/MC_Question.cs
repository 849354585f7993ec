/*
 * Question bank entry scoped by company, organization, category and creating user. Type, SolutNum
 * and Grade are ints, while Context, Items, Solution and Point are free strings, so this class
 * sets no format on them.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    /// <summary>
    /// 试题
    /// </summary>
    public class MC_Question
    {
        public Guid QuestionId { get; set; }
        public Guid CompanyId { get; set; }
        public Guid OrganizaId { get; set; }
        public Guid CategoryId { get; set; }
        public Guid CreateUserId { get; set; }
        /// <summary>
        /// Type is a plain int rather than an enum, so any number can be stored here.
        /// </summary>
        public int Type { get; set; }
        public string Context { get; set; }
        public string Items { get; set; }
        public int SolutNum { get; set; }
        public string Solution { get; set; }
        public int Grade { get; set; }
        public string Point { get; set; }
        public bool IsDelete { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// ExtenKey1 to ExtenKey10 are [NotMapped], so they are not persisted and serve only as
        /// in-memory slots.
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
