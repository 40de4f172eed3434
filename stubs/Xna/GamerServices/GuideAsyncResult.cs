// Stand-in for XNA 3.1: the IAsyncResult of a guide call, completed at once.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal sealed class GuideAsyncResult : IAsyncResult
    {
        internal GuideAsyncResult(object result, object asyncState)
        {
            this.Result = result;
            this.AsyncState = asyncState;
        }

        internal object Result { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        /// <summary>Makes the completed result and hands it to the callback, if any.</summary>
        internal static IAsyncResult Complete(object result, AsyncCallback callback, object state)
        {
            GuideAsyncResult asyncResult = new GuideAsyncResult(result, state);
            if (callback != null)
                callback(asyncResult);
            return asyncResult;
        }
    }
}
