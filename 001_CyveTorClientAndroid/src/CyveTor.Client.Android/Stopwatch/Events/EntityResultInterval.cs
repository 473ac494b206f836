/*
 * Holds an array of activities together with the From and To times they belong to. All three
 * values are set once in the constructor and exposed only through getters.
 */
using System;
using CyveTor.Client.Android.Timelines.Common;

namespace CyveTor.Client.Android.Stopwatch.Events
{
    public class EntityResultInterval<T>
        where T : IActivityEntity
    {
        private readonly T[] _activities;
        private readonly DateTime _from;
        private readonly DateTime _to;

        public T[] Activities
        {
            get { return _activities; }
        }

        public DateTime From
        {
            get { return _from; }
        }

        public DateTime To
        {
            get { return _to; }
        }

        /// <summary>
        /// The array reference is stored as given, so element changes made by any holder are seen
        /// by all.
        /// </summary>
        public EntityResultInterval(T[] activities, DateTime from, DateTime to)
        {
            _activities = activities;
            _from = @from;
            _to = to;
        }
    }
}
