/*
 * Wraps an IAsyncResult so that a WebResponse travels with it, while every IAsyncResult member
 * forwards to the wrapped result.
 */
using System;
using System.Net;

namespace JSON.GTA.Utilities
{
    public class AsyncResponseCallbackResult : IAsyncResult
    {
        /// <summary>
        /// A public field, set by the constructor and writable afterwards; the forwarding members
        /// never read it.
        /// </summary>
        public WebResponse Response;

        public AsyncResponseCallbackResult(WebResponse response, IAsyncResult result)
        {
            this.Response = response;
            this.InnerResult = result;
        }

        /// <summary>
        /// A null InnerResult makes each forwarding property below throw.
        /// </summary>
        public IAsyncResult InnerResult { get; private set; }

        public object AsyncState
        {
            get { return InnerResult.AsyncState; }
        }

        public System.Threading.WaitHandle AsyncWaitHandle
        {
            get { return InnerResult.AsyncWaitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return InnerResult.CompletedSynchronously; }
        }

        public bool IsCompleted
        {
            get { return InnerResult.IsCompleted; }
        }
    }
}
