/*
 * Holds the settings of one user-defined control as flat properties covering labels, defaults,
 * limits, code-table lookup and conditional operators. Nothing is parsed or checked here, so
 * values such as MaxLength, DecimalPlaces, Required or CheckedByDefault reach readers exactly as
 * stored and must be converted there.
 */
namespace AppService.Core.Models.FND.FndVisitProcedure
{
    /// <summary>One user-defined control's stored properties (an element of the UserDefinedControls XML); every value is kept as text.</summary>
    public class Control
    {
        public string ButtonLabel { get; set; }
        public string ButtonValue { get; set; }
        public string CheckedByDefault { get; set; }
        public string CheckedText { get; set; }
        public string CodeTable { get; set; }
        public string ColumnName { get; set; }
        /// <summary>
        /// Operator and conjunction ids are plain text, so a malformed id is not caught as an
        /// invalid Guid here.
        /// </summary>
        public string ConditionalOperatorUid1 { get; set; }
        public string Conjunction { get; set; }
        public string ControlContextKey { get; set; }
        public string DateOption { get; set; }
        public string DecimalPlaces { get; set; }
        public string Default { get; set; }
        public string DefaultText { get; set; }
        public string DefaultValue { get; set; }
        public string EntryNameInFindTable { get; set; }
        public string FindTableName { get; set; }
        /// <summary>
        /// MaxLength, MaxValue and MinValue stay strings; an empty or non-numeric entry passes
        /// through unchanged.
        /// </summary>
        public string MaxLength { get; set; }
        public string MaxValue { get; set; }
        public string MinValue { get; set; }
        public string MultiLine { get; set; }
        public string RelationalOperatorUid1 { get; set; }
        public string RelationalOperatorUid2 { get; set; }
        public string Required { get; set; }
        public string SelectType { get; set; }
        public string SelectedTimespan { get; set; }
        public string SpecifiedDate { get; set; }
        public string UnCheckedText { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
    }
}
