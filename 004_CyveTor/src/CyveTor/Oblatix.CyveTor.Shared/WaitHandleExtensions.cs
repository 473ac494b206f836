namespace Oblatix.CyveTor.Shared
{
    using System;

    public static class WaitHandleExtensions
    {
        /// <summary>
        /// Sets the event unless it was disposed already.
        /// </summary>
        public static void SafeSet(this System.Threading.EventWaitHandle waitHandle)
        {
            try
            {
                waitHandle.Set();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
