namespace JSON.GTA.Utilities
{
    //定义异步返回时要执行的方法
    /// <summary>
    /// 异步执行类的回调委托
    /// </summary>
    public delegate void AsyncExecMethodCallback(ThreadProxyCallbackResult result);
}
