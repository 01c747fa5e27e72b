/*
 * Immutable outcome of a batch operation: success and failure counts plus an optional message, all
 * fixed by the constructor, with the message defaulting to null.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 批量操作（出库、预报等）的结果：成功与失败的个数
    /// </summary>
    public class OperateResult
    {
        public OperateResult(int success, int fail, string message = null)
        {
            Success = success;
            Fail = fail;
            Message = message;
        }

        public int Success { get; private set; }

        public int Fail { get; private set; }

        public string Message { get; private set; }
    }
}
