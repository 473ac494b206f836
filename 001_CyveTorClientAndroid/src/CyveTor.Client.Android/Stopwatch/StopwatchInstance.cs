/*
 * Pairs a StopwatchContext with a colour and converts it to and from StopwatchDocument, the stored
 * form.
 */
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android;

namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchInstance
    {
        private readonly StopwatchContext stopwatchContext;
		private readonly string color;

		public StopwatchContext Context => stopwatchContext;

        public string Color => color;

		public StopwatchInstance(StopwatchContext context, string color)
		{
			stopwatchContext = context;
			this.color = color;
		}

		public static StopwatchInstance CreateFromDto(StopwatchDocument document)
		{
			// A null document gives a null instance, and CreateDto does the same for a null
			// instance.
			if (document == null)
				return null;
			return new StopwatchInstance(new StopwatchContext(document.Tags, document.Notes, document.StartTime), document.Color);
		}

		public static StopwatchDocument CreateDto(StopwatchInstance stopwatchInstance)
		{
			if (stopwatchInstance == null)
				return null;

			var context = stopwatchInstance.Context;
			// The context's TagCombination goes into Tags, which CreateFromDto passes back as the
			// first StopwatchContext argument.
			return new StopwatchDocument(context.TagCombination, context.Notes, context.StartTime, stopwatchInstance.Color);
		}
	}
}
