namespace Oblatix.CyveTor.Shared.Helpers
{
    using System;
    using System.IO;
    using System.Threading;

    public static class IOHelper
    {
        /// <summary>
        /// Runs a file action, trying again a few times while the file is held by someone else.
        /// </summary>
        public static void PerformIOActionWithRetry(Action action)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (IOException) when (attempt < 5)
                {
                    Thread.Sleep(100 * attempt);
                }
            }
        }
    }
}
