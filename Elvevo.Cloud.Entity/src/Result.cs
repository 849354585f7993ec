/*
 * Response envelope made of a numeric Code, a Message, any object in JsonValue, a Flag string and
 * an IsEncrypt switch. Every typed constructor casts its enum to int and chains to the int
 * constructor, so Code keeps only the number. For example, new Result(ResultCode.NoData) stores
 * 212, the same as ResultCode.NotFoundData.
 */
using Elvevo.Cloud.Entity.Models.Pay;

namespace Elvevo.Cloud.Entity
{
    /// <summary>
    /// 接口返回结果：Code 为结果码，JsonValue 为数据对象，Flag 带回总数或附加字符串
    /// </summary>
    public class Result
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public object JsonValue { get; set; }

        public string Flag { get; set; }

        public bool IsEncrypt { get; set; }

        /// <summary>
        /// Leaves Code at 0, the strings and JsonValue null and IsEncrypt false. The public setters
        /// let object initializers or serializers fill it.
        /// </summary>
        public Result()
        {
        }

        public Result(int code, string msg = null, object model = null, string flag = null, bool isEncrypt = false)
        {
            Code = code;
            Message = msg;
            JsonValue = model;
            Flag = flag;
            IsEncrypt = isEncrypt;
        }

        public Result(ResultCode code, string msg = null, object model = null, string flag = null, bool isEncrypt = false)
            : this((int)code, msg, model, flag, isEncrypt)
        {
        }

        public Result(ResultType code, string msg = null, object model = null, string flag = null, bool isEncrypt = false)
            : this((int)code, msg, model, flag, isEncrypt)
        {
        }

        public Result(ResEnmu code, string msg = null, object model = null, string flag = null, bool isEncrypt = false)
            : this((int)code, msg, model, flag, isEncrypt)
        {
        }

        public Result(SetUserCode code, string msg = null, object model = null, string flag = null, bool isEncrypt = false)
            : this((int)code, msg, model, flag, isEncrypt)
        {
        }
    }
}
