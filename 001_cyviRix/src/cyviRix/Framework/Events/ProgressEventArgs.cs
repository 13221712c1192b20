namespace cyviRix.Framework.Events
{
    /// <summary>A status message with the position reached.</summary>
    public class ProgressEventArgs : StringEventArgs
    {
        public ProgressEventArgs(int position, string value) : base(value)
        {
            Position = position;
        }

        public int Position { get; }
    }
}
