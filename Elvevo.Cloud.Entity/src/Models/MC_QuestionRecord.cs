/*
 * One answer within an exam attempt. ExamRecordId and QuestionId place it, Answer holds the given
 * answer as text, Result and Score are ints, and Remark is free text. Unlike most rows here, it
 * carries no CompanyId.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    /// <summary>
    /// 答题记录
    /// </summary>
    public class MC_QuestionRecord
    {
        public Guid QuestionRecordId { get; set; }
        public Guid ExamRecordId { get; set; }
        public Guid QuestionId { get; set; }
        public Guid UserId { get; set; }
        public string Answer { get; set; }
        public int Result { get; set; }
        public int Score { get; set; }
        public string Remark { get; set; }
        public bool IsDelete { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// These ten [NotMapped] strings have no columns and exist only on the object in memory.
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
