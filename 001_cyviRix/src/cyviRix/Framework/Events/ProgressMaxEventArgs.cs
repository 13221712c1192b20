namespace cyviRix.Framework.Events
{
    /// <summary>A status message with the position reached out of Max.</summary>
    public class ProgressMaxEventArgs : ProgressEventArgs
    {
        public ProgressMaxEventArgs(int position, int max, string value) : base(position, value)
        {
            Max = max;
        }

        public int Max { get; }
    }
}
