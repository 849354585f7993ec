// Stand-in for Microsoft.EntityFrameworkCore.SqlServer: SQL Server can't run on this machine, so
// UseSqlServer hands the connection string on to EF Core's SQLite provider.
namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
        {
            return optionsBuilder.UseSqlite(connectionString);
        }
    }
}
