namespace Shared.Storage
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The id of a change: its position (Sequence) in the change log it was written to, and that log's
    /// random part, so that positions of different logs never meet.
    /// </summary>
    public sealed class RandomSequence : IEquatable<RandomSequence>
    {
        public RandomSequence(string random, long sequence)
        {
            Random = random;
            Sequence = sequence;
        }

        public string Random { get; }

        public long Sequence { get; }

        public static RandomSequence CreateNew() => new RandomSequence(Guid.NewGuid().ToString("N").Substring(0, 12), 1);

        public RandomSequence Next() => new RandomSequence(Random, Sequence + 1);

        public static RandomSequence Parse(string value)
        {
            var separator = value.LastIndexOf(':');
            return new RandomSequence(value.Substring(0, separator), long.Parse(value.Substring(separator + 1), CultureInfo.InvariantCulture));
        }

        public bool Equals(RandomSequence other) => other != null && Sequence == other.Sequence && Random == other.Random;

        public override bool Equals(object obj) => Equals(obj as RandomSequence);

        public override int GetHashCode() => (Random, Sequence).GetHashCode();

        public override string ToString() => Random + ":" + Sequence.ToString(CultureInfo.InvariantCulture);
    }
}
