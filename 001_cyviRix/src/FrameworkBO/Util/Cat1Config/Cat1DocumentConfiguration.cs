namespace FrameworkBO.Util.Cat1Config
{
    /// <summary>
    /// The configuration of one clinical document type, as its ListRuleMeasure row holds it.
    /// </summary>
    public class Cat1DocumentConfiguration : Cat1DocumentTypeConfig
    {
    }

    /// <summary>
    /// The name the PDF converter gives the document type configuration (see Cat1DocumentConfiguration).
    /// </summary>
    public class Cat1DocumentTypeConfig
    {
        public string Cat1CompleteChartFieldMapping { get; set; }
        public string Cat1Xsl { get; set; }
    }
}
