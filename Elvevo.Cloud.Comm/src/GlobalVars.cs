/*
 * Groups string constants shared across the site: header and cookie names, configuration keys, and
 * the authorization header with its bearer prefix. The ConfigDefine keys are matched against
 * MC_Config.ConfigKey when the upload controller looks up its storage path and URL.
 */
namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 站点公共变量
    /// </summary>
    public class GlobalVars
    {
        public const string ApiHardCode = "ApiHardCode";
        public const string CommParamArea = "Area";
        public const string TermsFileName = "TermsFileName";
        public const string TokenName = "Authorization";
        public const string TokenExtension = "Bearer ";
        public const string VerificationCodeCookie = "VerifyCode";
        public const string ConsoleAccount = "Account";
        public const string ConsoleIndex = "Index";
    }

    /// <summary>
    /// 配置键
    /// </summary>
    public class ConfigDefine
    {
        public const string LS_BaseAddree = "LS_BaseAddree";
        public const string FileSave_ServerPath = "FileSave_ServerPath";
        public const string FileSave_Url = "FileSave_Url";
    }

    /// <summary>
    /// 请求
    /// </summary>
    public class Request
    {
        public class Headers
        {
            public const string HTTP_AUTHORIZATION = "Authorization";
            /// <summary>
            /// The trailing space is part of the prefix, because the token is appended directly
            /// after it.
            /// </summary>
            public const string BEARER_TOKEN = "Bearer ";
        }
    }
}
