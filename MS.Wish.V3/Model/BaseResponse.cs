namespace MS.Wish.V3.Model.Response
{
    /// <summary>
    /// 接口回复：Code 为 0 且 HTTP 成功时 IsSuccess
    /// </summary>
    public class BaseResponse<T>
    {
        public bool IsSuccess { get; set; }

        public int Code { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }
}
