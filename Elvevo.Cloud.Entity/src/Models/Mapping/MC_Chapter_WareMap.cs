/*
 * Maps the MC_Chapter_Ware entity onto the MC_Chapter_Ware table for Entity Framework Core. It
 * sets ChapterWareId as the key, requires Name with a limit of 150 characters, and gives every
 * property an explicit column name.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
namespace Elvevo.Cloud.Entity.Models.Mapping
{
    /// <summary>
    /// 服务课时 映射
    /// </summary>
   public class MC_Chapter_WareMap : IEntityTypeConfiguration<MC_Chapter_Ware>
    {
        /// <summary>
        /// EF Core calls this while building the model; the key, constraint and column settings
        /// below all apply to that one model.
        /// </summary>
        public void Configure(EntityTypeBuilder<MC_Chapter_Ware> builder)
        {
             // Primary Key
            builder.HasKey(t => t.ChapterWareId);
            //Properties
            builder.Property(t => t.Name).IsRequired().HasMaxLength(150);
            // Table & Column Mappings
            builder.ToTable("MC_Chapter_Ware");
            builder.Property(t => t.ChapterWareId).HasColumnName("Id");
            // These four foreign identifiers use short column names, so without the explicit
            // mapping EF Core would look for columns named CompanyId, CourseId and so on.
            builder.Property(t => t.CompanyId).HasColumnName("cuid");
            builder.Property(t => t.CourseId).HasColumnName("ccid");
            builder.Property(t => t.ChapterId).HasColumnName("cpid");
            builder.Property(t => t.WareId).HasColumnName("wid");
            // Calls on the same property add up, so the column "name" keeps the required flag and
            // the 150 length set earlier.
            builder.Property(t => t.Name).HasColumnName("name");
            builder.Property(t => t.Duration).HasColumnName("duration");
            builder.Property(t => t.Sort).HasColumnName("sort");
            builder.Property(t => t.IsDelete).HasColumnName("isDelete");
            builder.Property(t => t.CreateTime).HasColumnName("createTime");
            builder.Property(t => t.UpdateTime).HasColumnName("updateTime"); 
        }
    }
}
