/*
 * Error codes for bag item operations, with zero meaning success.
 */
namespace GameStorage
{
    /// <summary>
    /// 背包功能错误码
    /// </summary>
    public enum UseItemError
    {
        OK = 0,
        ClientItemNull=1,
        NetError=2,
        Unknown=3,
        UseTimesTooMuch=4,
    }
}
