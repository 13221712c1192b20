namespace FrameworkBO.Util.TXTextControlServices.TXTextControlServicesDtos
{
    /// <summary>
    /// Numeric values are passed to TX Text Control, so the order is fixed.
    /// </summary>
    public enum WatermarkOrientation
    {
        Diagonal, // This must stay at index 0 for TX Text Control (NOT Alphabetical)
        Horizontal // This must stay at index 1 for TX Text Control (NOT Alphabetical)
    }
}
