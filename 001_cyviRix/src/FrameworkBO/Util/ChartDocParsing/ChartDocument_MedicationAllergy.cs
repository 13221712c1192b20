namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// A medication allergy read from a chart document; items without a Description are dropped by the parser.
    /// </summary>
    public class ChartDocument_MedicationAllergy
    {
        private CodedValue _allergen;
        private CodedValue _reaction;

        public string Description { get; set; } = "";
        public string Status { get; set; } = "";
        public CodedValue Allergen { get { return _allergen ?? (_allergen = new CodedValue()); } set { _allergen = value; } }
        public CodedValue Reaction { get { return _reaction ?? (_reaction = new CodedValue()); } set { _reaction = value; } }
    }
}
