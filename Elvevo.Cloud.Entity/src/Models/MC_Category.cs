/*
 * Describes one category record that belongs to a company and an organization, with an optional
 * parent for nesting, a sort value, a delete flag and create and update times; ten extra string
 * slots are kept out of the database mapping.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    public class MC_Category
    {
        public Guid CategoryId { get; set; }
        public Guid CompanyId { get; set; }
        public Guid OrganizaId { get; set; }
        public Guid CreateUserId { get; set; }
        /// <summary>
        /// Nullable, so a category can exist with no parent.
        /// </summary>
        public Guid? FatherId { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int Sort { get; set; }

        /// <summary>
        /// NotMapped leaves these ten values out of the persisted schema, so they live only in
        /// memory.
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

        public bool IsDelete { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }
    }
}
