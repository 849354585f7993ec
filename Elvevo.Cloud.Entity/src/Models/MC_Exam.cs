/*
 * Holds one exam record as a plain data class with no behaviour of its own. The properties in the
 * DB region are the ones a database mapper would store as columns. The ten ExtenKey strings carry
 * NotMapped, so they stay out of the schema and exist only on the in-memory object.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    public class MC_Exam
    {
        #region DB
        /// <summary>
        /// Named as the class name plus Id, which conventions such as Entity Framework's take as
        /// the primary key.
        /// </summary>
        public Guid ExamId { get; set; }

        public Guid CompanyId { get; set; }
        public Guid OrganizaId { get; set; }
        public Guid CategoryId { get; set; }

        public Guid CreateUserId { get; set; }        
        public string Name { get; set; }    

        public int Type { get; set; }

        public int PaperType { get; set; }  

        public string Pic { get; set; }

        public int State { get; set; }
        public int Credit { get; set; }
        public int ExamTime { get; set; }
        public int FractionPass { get; set; }

        public int JoinCount { get; set; }
        public int ExamType { get; set; }    
        public int Password { get; set; }    
        public int LimitType { get; set; }    
        /// <summary>
        /// This is the only nullable date here, so a record may have no end time while its create
        /// and update times are always set.
        /// </summary>
        public DateTime? EndTime { get; set; }    
        public String Notice { get; set; }    

        public bool IsMess { get; set; }   
        public bool IsSelet { get; set; }  
        public bool IsMakeUp { get; set; } 
        public bool IsAutoPush { get; set; }
        public bool IsCollect { get; set; }  
        public bool IsDelete { get; set; }    

        public DateTime CreateTime { get; set; } 
        public DateTime UpdateTime { get; set; }
        #endregion     

        #region

        /// <summary>
        /// Not persisted, so a value set here is gone once the record is saved and loaded again,
        /// and it reads as null on a freshly loaded object.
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
        #endregion
    }
}
