/*
 * Builds the Entity Framework Core model for the system, course and exam tables and connects it to
 * SQL Server. Three entities get explicit mapping classes. Every other entity without a key gets
 * one from a naming rule, and seed data is added once all keys exist. Repository calls create a
 * new instance each time, so the connection string is read once and shared by all of them.
 */
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Entity.Models.Mapping;

namespace Elvevo.Cloud.Data.Context
{
    public partial class Elvevo_Cloud_BaseContext : DbContext
    {
        /// <summary>
        /// Static, so it is read from configuration once, when the type is first used. Later
        /// configuration changes do not reach new contexts.
        /// </summary>
        private static string connection_string = Elvevo.Cloud.Comm.Constant.configuration[Elvevo.Cloud.Comm.Constant.connection_string_sql_00];

        protected override void OnConfiguring(DbContextOptionsBuilder builder)
        {
            // Runs for every new context. No options come through a constructor, so this is the
            // only place the provider and connection are set.
            builder.UseSqlServer(connection_string);
        }

        #region DBSet
        /// <summary>
        /// 系统
        /// </summary>
        public DbSet<MC_User> MC_User { get; set; }
        public DbSet<MC_Menu> MC_Menu { get; set; }
        public DbSet<MC_Company> MC_Company { get; set; }
        public DbSet<MC_Organiza> MC_Organiza { get; set; }
        public DbSet<MC_Role> MC_Role { get; set; }
        public DbSet<MC_Role_Menu> MC_Role_Menu { get; set; }
        public DbSet<MC_Config> MC_Config { get; set; }
        public DbSet<MC_Notify> MC_Notify { get; set; }

        /// <summary>
        /// 课程
        /// </summary>
        public DbSet<MC_Course> MC_Course { get; set; }
        public DbSet<MC_Chapter> MC_Chapter { get; set; }
        public DbSet<MC_Chapter_Ware> MC_Chapter_Ware { get; set; }
        public DbSet<MC_Ware> MC_Ware { get; set; }
        public DbSet<MC_CourseEmpower> MC_CourseEmpower { get; set; }
        public DbSet<MC_CourseRecord> MC_CourseRecord { get; set; }
        public DbSet<MC_WareRecord> MC_WareRecord { get; set; }
        public DbSet<MC_CourseComment> MC_CourseComment { get; set; }
        public DbSet<MC_CourseCommentReply> MC_CourseCommentReply { get; set; }
        public DbSet<MC_Note> MC_Note { get; set; }

        /// <summary>
        /// 考试
        /// </summary>
        public DbSet<MC_Exam> MC_Exam { get; set; }
        public DbSet<MC_Question> MC_Question { get; set; }
        public DbSet<MC_ExamRecord> MC_ExamRecord { get; set; }
        public DbSet<MC_QuestionRecord> MC_QuestionRecord { get; set; }
        public DbSet<MC_ExamEmpower> MC_ExamEmpower { get; set; }
        public DbSet<MC_Exam_Question> MC_Exam_Question { get; set; }
        public DbSet<MC_Strategy> MC_Strategy { get; set; }
        public DbSet<MC_QuestionCollect> MC_QuestionCollect { get; set; }
        #endregion

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new MC_UserMap());
            modelBuilder.ApplyConfiguration(new MC_CompanyMap());
            modelBuilder.ApplyConfiguration(new MC_Chapter_WareMap());
            // 其余实体的主键为去掉前缀“MC_”和下划线的类名加Id，如 MC_Role_Menu.RoleMenuId
            foreach (var entity in modelBuilder.Model.GetEntityTypes())
            {
                // Only entities that no mapping class or convention has already keyed are changed.
                // For MC_CourseCommentReply, Substring(3) gives CourseCommentReply, no underscores
                // remain, and the key property becomes CourseCommentReplyId.
                if (entity.FindPrimaryKey() == null)
                    entity.SetPrimaryKey(entity.FindProperty(entity.ClrType.Name.Substring(3).Replace("_", "") + "Id"));
            }
            // Called last, after every entity has been given its key.
            SeedData(modelBuilder);
        }
    }
}
