namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// Kinds of chart XML documents; decides which parser and which field mapping a document gets.
    /// </summary>
    public enum XMLChartDocumentType
    {
        NONE,
        UNKNOWN,
        CCD,
        C32_CCD,
        CCDA_CCD,
        USCDI_CCD,
        QRDA,
        CCR,
        CAREPLAN,
        SCAN
    }
}
