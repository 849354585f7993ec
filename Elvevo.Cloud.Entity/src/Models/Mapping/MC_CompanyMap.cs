/*
 * Maps the MC_Company entity onto the MC_Company table for Entity Framework Core. It sets
 * CompanyId as the key, requires Name with at most 80 characters, and caps the lengths of the
 * contact fields. Each property then gets a lowercase column name, and the key becomes the column
 * Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
namespace Elvevo.Cloud.Entity.Models.Mapping
{
    /// <summary>
    /// 公司 映射
    /// </summary>
    public class MC_CompanyMap : IEntityTypeConfiguration<MC_Company>
    {
        /// <summary>
        /// EF Core runs this once while building the model, not on each query.
        /// </summary>
        public void Configure(EntityTypeBuilder<MC_Company> builder)
        {
            // Primary Key
            builder.HasKey(t => t.CompanyId);

            // Properties
            builder.Property(t => t.Name).IsRequired().HasMaxLength(80);
            // These fields only get a length limit; unlike Name they are not marked required here.
            builder.Property(t => t.Phone).HasMaxLength(30);
            builder.Property(t => t.Address).HasMaxLength(100);
            builder.Property(t => t.Linkman).HasMaxLength(50);
            builder.Property(t => t.Linktel).HasMaxLength(50);

            // Table & Column Mappings
            builder.ToTable("MC_Company");
            // The key property is stored in the column Id, so queries that filter on CompanyId
            // become queries on Id.
            builder.Property(t => t.CompanyId).HasColumnName("Id");
            builder.Property(t => t.Name).HasColumnName("name");
            builder.Property(t => t.Phone).HasColumnName("phone");
            builder.Property(t => t.Address).HasColumnName("address");
            builder.Property(t => t.Linkman).HasColumnName("linkman");
            builder.Property(t => t.Linktel).HasColumnName("linktel");
            // The flag and the two timestamps get no length or required rules here, only column
            // names.
            builder.Property(t => t.IsDelete).HasColumnName("isDelete");
            builder.Property(t => t.CreateTime).HasColumnName("createTime");
            builder.Property(t => t.UpdateTime).HasColumnName("updateTime");  
        }
    }
}
