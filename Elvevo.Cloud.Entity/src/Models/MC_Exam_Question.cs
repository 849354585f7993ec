/*
 * Puts a question on an exam with its own Score and Sort. The nested static
 * BuilderMC_Exam_Question holds the property name "QuestionId" as a constant, so queries can name
 * that parameter without repeating a bare string literal.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    /// <summary>
    /// 试卷试题
    /// </summary>
    public class MC_Exam_Question
    {
        /// <summary>
        /// 查询参数名
        /// </summary>
        public static class BuilderMC_Exam_Question
        {
            /// <summary>
            /// The constant must match the QuestionId property name exactly; if the property is
            /// renamed and this is not, queries keep using the old name.
            /// </summary>
            public const string QuestionId = "QuestionId";
        }

        public Guid ExamQuestionId { get; set; }
        public Guid CompanyId { get; set; }
        public Guid ExamId { get; set; }
        public Guid QuestionId { get; set; }
        public int Score { get; set; }
        public int Sort { get; set; }
        public bool IsDelete { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// The ten ExtenKey strings are [NotMapped], so they stay out of the table.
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
