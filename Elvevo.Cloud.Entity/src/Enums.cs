/*
 * Shared numeric codes. The result enums reuse one scheme of 200, 209, 211 and 212, and Result
 * stores whichever is given as a plain int, so callers compare numbers rather than enum types or
 * member names. The other types hold role, question and courseware kinds, the Excel type names
 * read when courseware is imported, and a token lifetime in minutes.
 */
namespace Elvevo.Cloud.Entity
{
    /// <summary>
    /// 结果码：200成功，209参数错误，211写入失败，212无数据，201不存在，202密码错误（与RestMobile同名接口一致）
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// Members that share a number are aliases. Success, SussessExeAction and Normal are all
        /// 200 and compare equal, so a ResultCode cast back from an int cannot tell which name was
        /// meant.
        /// </summary>
        Success = 200,
        SussessExeAction = 200,
        Normal = 200,
        Err_VIP = 201,
        OldPasswordError = 201,
        InvalidParameters = 201,
        Err_Pwd_Content = 202,
        PasswordIsError = 202,
        ParameterException = 209,
        Err_DataID_Not_Exist = 209,
        InvalidParameter = 209,
        Illegal_Paramete = 209,
        EmptyModel = 209,
        Frequently = 209,
        SynchrDataFailed = 211,
        Failed = 211,
        Failure = 211,
        Fail = 211,
        OperateDataFailHave = 211,
        UnknownError = 211,
        NotFoundData = 212,
        Err_Data_Not_Exist = 212,
        NotExistData = 212,
        NoData = 212,
        EmptyData = 212,
        QueryDataFail = 212,
        NoPermission = 212
    }

    /// <summary>
    /// ResultType and SetUserCode have their own Result constructors. HttpStatusCode,
    /// EnumCodeResult and Code below must be cast to int before they can go into a Result.
    /// </summary>
    public enum ResultType
    {
        Success = 200,
        InPutInvalid = 209,
        ErrorParam = 209,
        ApiRuntimeError = 211,
        DataNull = 212
    }

    public enum SetUserCode
    {
        SYS_CODE_SUCCESS = 200,
        SYS_CODE_INCOMPLETE = 209,
        SYS_CODE_FAILED = 211,
        SYS_CODE_NULL = 212
    }

    public enum HttpStatusCode
    {
        Succeed = 200,
        ParamsError = 209,
        SynchrDataFailed = 211,
        DeleteDataFailed = 211,
        NoData = 212
    }

    public enum EnumCodeResult
    {
        Success = 200,
        EnterEmpty = 209,
        SynchrDataWrong = 211,
        OperateDataWrong = 211,
        NotFoundData = 212
    }

    public enum Code
    {
        Success = 200,
        CommError = 211
    }

    /// <summary>
    /// 角色类型：1管理员，2主管（可见下级组织），3业务员（可见自己创建的数据），4学员
    /// </summary>
    public enum RoleType
    {
        Manager = 1,
        Master = 2,
        Sales = 3,
        General = 4
    }

    /// <summary>
    /// 试题类型：不大于SelectFor的为客观题，即时判分
    /// </summary>
    public enum QuestionType
    {
        /// <summary>
        /// Under the rule in the summary, None, Single, Multiple and SelectFor (0 to 3) are at or
        /// below SelectFor, while UsedEssays at 5 is above it.
        /// </summary>
        None = 0,
        Single = 1,
        Multiple = 2,
        SelectFor = 3,
        UsedEssays = 5
    }

    /// <summary>
    /// 课件类型：1文本，2文档，3图片，4视频
    /// </summary>
    public enum DocType
    {
        Text = 1,
        Document = 2,
        Picture = 3,
        Video = 4
    }

    /// <summary>
    /// 批量导入课件时Excel中的类型名称
    /// </summary>
    public class TypeTool
    {
        public const string Text = "文本";
        public const string Document = "文档";
        public const string Picture = "图片";
        public const string Video = "视频";
        public const string DocumentLink = "文档链接";
        public const string PictureLink = "图片链接";
        public const string VideoLink = "视频链接";
    }

    public class CloudEnum
    {
        /// <summary>
        /// 服务调用令牌的有效分钟数
        /// </summary>
        public enum AuthType
        {
            MALL = 30
        }
    }
}
