/*
 * Configuration entry stored as a ConfigKey and ConfigValue string pair with an int Type and a
 * Remark. Unlike most rows here, it has no CompanyId and no IsDelete flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    /// <summary>
    /// 配置
    /// </summary>
    public class MC_Config
    {
        public Guid ConfigId { get; set; }
        public int Type { get; set; }
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
        public string Remark { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// These ten [NotMapped] strings stay out of the table and hold nothing unless code sets
        /// them on the object.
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
