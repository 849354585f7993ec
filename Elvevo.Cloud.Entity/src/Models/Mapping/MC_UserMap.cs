/*
 * Maps the MC_User entity to the "MC_User" table through EF Core's fluent configuration. Configure
 * first sets the key, required flags and length limits, then gives each property an explicit
 * column name.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Entity.Models.Mapping
{
    public class MC_UserMap : Microsoft.EntityFrameworkCore.IEntityTypeConfiguration<Elvevo.Cloud.Entity.Models.MC_User>
    {
        public MC_UserMap()
        {

        }

        /// <summary>
        /// Calling Property twice for the same member configures the same property, so the later
        /// HasColumnName calls add to the earlier IsRequired and HasMaxLength rules rather than
        /// replacing them.
        /// </summary>
        public void Configure(EntityTypeBuilder<Models.MC_User> builder)
        {
            builder.HasKey(s => s.UserId);
            // IsRequired makes these string columns non-nullable, and HasMaxLength sizes each
            // column, here 50 characters.
            builder.Property(s => s.Email).IsRequired().HasMaxLength(50);
            builder.Property(s => s.Pwd).IsRequired().HasMaxLength(50);
            builder.Property(s => s.FullName).IsRequired().HasMaxLength(20);
            // Phone, LoginIp and Pic are optional, so their columns allow null, and each is
            // limited to 30 characters.
            builder.Property(s => s.Phone).HasMaxLength(30);  
            builder.Property(s => s.LoginIp).HasMaxLength(30);  
            builder.Property(s => s.Pic).HasMaxLength(30);  

            //表映射
            builder.ToTable("MC_User");
            // Each column name equals its property name, which EF Core would also pick by
            // convention.
            builder.Property<Guid>(s => s.UserId).HasColumnName("UserId");
            builder.Property<Guid>(s => s.CompanyId).HasColumnName("CompanyId");
            builder.Property<Guid>(s => s.RoleId).HasColumnName("RoleId");
            builder.Property<Guid>(s => s.OrganizaId).HasColumnName("OrganizaId");
            builder.Property<Guid>(s => s.CreateUserId).HasColumnName("CreateUserId");
            builder.Property<string>(s => s.Email).HasColumnName("Email");
            builder.Property<string>(s => s.Pwd).HasColumnName("Pwd");
            builder.Property<string>(s => s.FullName).HasColumnName("FullName");
            builder.Property<Int32>(s => s.Credit).HasColumnName("Credit"); 
            builder.Property<string>(s => s.Phone).HasColumnName("Phone"); 
            builder.Property<string>(s => s.LoginIp).HasColumnName("LoginIp"); 
            builder.Property<string>(s => s.Pic).HasColumnName("Pic");  
            builder.Property<bool>(s => s.IsLogin).HasColumnName("IsLogin");
            builder.Property<bool>(s => s.IsDelete).HasColumnName("IsDelete");
            // Only LoginTime is nullable, so it maps to a nullable column; CreateTime and
            // UpdateTime need a value.
            builder.Property<DateTime?>(s => s.LoginTime).HasColumnName("LoginTime");
            builder.Property<DateTime>(s => s.CreateTime).HasColumnName("CreateTime");
            builder.Property<DateTime>(s => s.UpdateTime).HasColumnName("UpdateTime");


        }
    }
}
