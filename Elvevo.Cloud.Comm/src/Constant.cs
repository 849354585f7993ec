/*
 * Holds the database connection-string key and one shared configuration, built once from
 * appsettings.json in the application's base directory. Environment variables are added last, so
 * they override values from the file.
 */
using System;
using Microsoft.Extensions.Configuration;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 常量：数据库连接配置（appsettings.json，可由环境变量覆盖）
    /// </summary>
    public class Constant
    {
        public const string connection_string_sql_00 = "ConnectionStrings:Elvevo";

        public static IConfiguration configuration = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .AddEnvironmentVariables()
            .Build();
    }
}
