namespace FrameworkBO.Util.DataFormatters
{
    public partial class HistoryContentSource
    {
        // The answer LoadData cached with the requested fields.
        private bool NeedsCurrentMeds() { return NeedsCurrentMeds(null); }
    }
}
