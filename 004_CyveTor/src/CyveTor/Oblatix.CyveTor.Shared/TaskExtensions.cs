namespace Oblatix.CyveTor.Shared
{
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared.Logging;

    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run on its own; its failure is logged.
        /// </summary>
        public static void Forget(this Task task)
        {
            task.ContinueWith(t => ApplicationLog.WriteError(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
