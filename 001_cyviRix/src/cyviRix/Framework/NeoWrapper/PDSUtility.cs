namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>Reads what a data stream carries.</summary>
    public static class PDSUtility
    {
        /// <summary>The object <paramref name="stream"/> carries; null for no stream. <paramref name="streamSize"/> is the stream's chunk size.</summary>
        public static object GetObject(IPrmDataStream stream, int streamSize)
        {
            return stream == null ? null : stream.GetObject();
        }
    }
}
