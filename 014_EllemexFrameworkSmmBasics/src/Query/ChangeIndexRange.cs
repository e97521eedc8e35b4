namespace Ellemex.Framework.SmmBasics.Query
{
    /// <summary>
    /// The change indexes after <see cref="Start"/> up to and including <see cref="End"/>, as asked
    /// for by "changes between the last index seen and the last change index".
    /// </summary>
    public struct ChangeIndexRange
    {
        public ChangeIndexRange(long start, long end) : this()
        {
            Start = start;
            End = end;
        }

        public long Start { get; private set; }

        public long End { get; private set; }

        /// <summary>
        /// True when the range holds no index, that is when End is not after Start.
        /// </summary>
        public bool IsEmpty
        {
            get { return End <= Start; }
        }

        public bool Contains(long changeIndex)
        {
            return changeIndex > Start && changeIndex <= End;
        }
    }
}
