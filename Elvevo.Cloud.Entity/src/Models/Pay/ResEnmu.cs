/*
 * Payment result codes that use the same 200, 209, 211 and 212 numbers.
 */
namespace Elvevo.Cloud.Entity.Models.Pay
{
    public enum ResEnmu
    {
        Success = 200,
        Param_Err = 209,
        Failed_DBErr = 211,
        Failed_NotExist = 212
    }
}
