/*
 * Holds one line of a medication SIG's directions. It stores the structured parts, the free-text
 * pieces that sit around them, and several derived texts. Action, Frequency and DosageUnit store
 * list-entry names rather than keys; each Get/Set pair converts between a name and a list entry
 * looked up in this entity's own ObjectContext. The static CalculateDirections and
 * CalculateDerivedFields build the directions and the texts derived from them out of plain
 * strings, so no entity is needed. Their shorter overloads forward to the longer ones.
 * GenerateERxMessage stamps a prepared XML message and this detail's key onto an eRxOutbound row.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace cyviRix.Prm.BusinessObject
{
    public class SIGDetail : EntityObject
    {
        /// <summary>
        /// This holds the name of a ListMedicationAction, not its key. If the entry is later
        /// renamed, GetAction no longer finds it.
        /// </summary>
        public string Action { get { return GetValue<string>(); } set { SetValue(value); } }
        public string InternalNote { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Comment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CommentEPrescribe { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Direction { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DirectionEPrescribe { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DosageQuantity { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// This is stored as given; nothing in this class fills it from DosageQuantity.
        /// SurescriptsNumericTrim is the helper here that yields such a trimmed number.
        /// </summary>
        public string DosageQuantityTrim { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DosageUnit { get { return GetValue<string>(); } set { SetValue(value); } }
        public int Duration { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// This reaches the column named Duration explicitly, as a nullable short instead of the
        /// int that Duration returns.
        /// </summary>
        public short? DurationNull { get { return GetValue<short?>("Duration"); } set { SetValue(value, "Duration"); } }
        public string Frequency { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsUserDefinedDrug { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// ItemStartDate is a NeoDate while ItemStopDate is a plain DateTime, so the two dates come
        /// back as different types.
        /// </summary>
        public NeoDate ItemStartDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public DateTime ItemStopDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>Attribute names of a SIG detail in the prescription XML.</summary>
        public static class MetaData { public const string Action = "Action"; public const string ActionSnomedConceptID = "ActionSnomedConceptID"; public const string DosageSuppress = "DosageSuppress"; public const string DosageUnitCode = "DosageUnitCode"; public const string FrequencyDosesPerDay = "FrequencyDosesPerDay"; public const string FrequencyInstructionsType = "FrequencyInstructionsType"; public const string FrequencyNumericValue = "FrequencyNumericValue"; public const string FrequencyRangeMaxValue = "FrequencyRangeMaxValue"; public const string FrequencyRangeMinValue = "FrequencyRangeMinValue"; public const string FrequencySnomedConceptID = "FrequencySnomedConceptID"; public const string FrequencySnomedTerm = "FrequencySnomedTerm"; public const string FrequencySuppress = "FrequencySuppress"; }
        public string Quantity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QuantityTrim { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SIGComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SIGDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SIGString { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SIGText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string XML_SIG { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// These constants repeat column names as strings. Renaming a property does not update
        /// them, so queries built from them must be kept in step with the columns.
        /// </summary>
        public static class DatabaseMetaData { public const string DbTableName = "SIGDetail"; public const string SIGDetailUid = "SIGDetailUid"; public const string Direction = "Direction"; public const string DosageQuantity = "DosageQuantity"; public const string DosageUnit = "DosageUnit"; public const string Quantity = "Quantity"; public const string Frequency = "Frequency"; public const string ItemStartDate = "ItemStartDate"; public const string IsUserDefinedDrug = "IsUserDefinedDrug"; public const string Comment = "Comment"; public const string Duration = "Duration"; }
        public MedicationSIG MedicationSIG { get { return GetRelatedObject<MedicationSIG>("MedicationSIGUid"); } set { SetRelatedObject("MedicationSIGUid", value); } }

        /// <summary>
        /// The free-text pieces below are written together by SetSigText. CalculateDirections
        /// places each one after its structured part.
        /// </summary>
        public string StartText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PostActionText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PostDosageQuantityText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PostDosageUnitText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PostRouteText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PostFrequencyText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PostPrnText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EndText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ModifiersText { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>The action list entry named like Action, or null.</summary>
        public ListMedicationAction GetAction() { return string.IsNullOrEmpty(Action) ? null : new ListMedicationActionFactory(Context).FindFirst("Name = {0}", Action); }
        /// <summary>
        /// Only the entry's name is kept. A null action clears Action to null, after which
        /// GetAction returns null without querying.
        /// </summary>
        public void SetAction(ListMedicationAction action) { Action = action?.Name; }

        /// <summary>The frequency list entry named like Frequency, or null.</summary>
        public ListMedicationFrequency GetFrequency() { return string.IsNullOrEmpty(Frequency) ? null : new ListMedicationFrequencyFactory(Context).FindFirst("Name = {0}", Frequency); }
        /// <summary>
        /// This stores the entry's name, so a later GetFrequency matches by name. A null frequency
        /// clears the field.
        /// </summary>
        public void SetFrequency(ListMedicationFrequency frequency) { Frequency = frequency?.Name; }

        /// <summary>The unit list entry named like DosageUnit, or null.</summary>
        public ListMedicationUnit GetDosageUnit() { return string.IsNullOrEmpty(DosageUnit) ? null : new ListMedicationUnitFactory(Context).FindFirst("Name = {0}", DosageUnit); }
        /// <summary>
        /// This stores the entry's name; a null unit sets DosageUnit to null.
        /// </summary>
        public void SetDosageUnit(ListMedicationUnit dosageUnit) { DosageUnit = dosageUnit?.Name; }

        /// <summary>Stores the free text around the structured parts of the directions.</summary>
        public void SetSigText(string startText, string postActionText, string postDosageQuantityText, string postDosageUnitText, string postRouteText, string postFrequencyText, string postPrnText, string endText, string modifiersText)
        {
            // Only the free-text columns change; Action, DosageQuantity, DosageUnit and Frequency
            // are left as they are. ModifiersText is written here too, even though
            // HasFreeFormTextInSig does not count it.
            StartText = startText;
            PostActionText = postActionText;
            PostDosageQuantityText = postDosageQuantityText;
            PostDosageUnitText = postDosageUnitText;
            PostRouteText = postRouteText;
            PostFrequencyText = postFrequencyText;
            PostPrnText = postPrnText;
            EndText = endText;
            ModifiersText = modifiersText;
        }

        /// <summary>Whether the directions hold text outside their structured parts.</summary>
        public bool HasFreeFormTextInSig()
        {
            // This checks eight pieces and leaves out ModifiersText, so a detail whose only text
            // is in ModifiersText returns false. A piece of spaces counts as text here, because
            // the check uses IsNullOrEmpty.
            return new[] { StartText, PostActionText, PostDosageQuantityText, PostDosageUnitText, PostRouteText, PostFrequencyText, PostPrnText, EndText }.Any(t => !string.IsNullOrEmpty(t));
        }

        /// <summary>Stores the prescription message of this SIG detail on the outbound row.</summary>
        public void GenerateERxMessage(eRxOutbound outbound, string authorCode, XmlNode messageNode)
        {
            // The authorCode attribute is set on the caller's node before it is serialized, so it
            // appears in MessageXML. SetAttribute overwrites any existing authorCode. An empty
            // code, or a node that is not an element, leaves the node as it was.
            if (!string.IsNullOrEmpty(authorCode) && messageNode is XmlElement)
                ((XmlElement)messageNode).SetAttribute("authorCode", authorCode);
            // A null messageNode fails at OuterXml, because the element check above is simply
            // false for null.
            outbound.SIGDetailUid = SIGDetailUid;
            outbound.MessageXML = messageNode.OuterXml;
        }

        /// <summary>A number as Surescripts writes it: no trailing zeros or point ("2.50" -> "2.5", "3.0" -> "3"); other text unchanged.</summary>
        public static string SurescriptsNumericTrim(string value)
        {
            decimal number;
            // NumberStyles.Number allows a sign, surrounding spaces and thousands separators, but
            // no exponent. So " 2.50 " gives "2.5", "1,000.50" gives "1000.5", and "1e3" or null
            // comes back unchanged.
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return value;
            // The format keeps up to 28 decimals and drops trailing zeros together with a bare
            // point, so 3.0 becomes "3".
            return number.ToString("0.############################", CultureInfo.InvariantCulture);
        }

        /// <summary>Runs of white space as one space, trimmed.</summary>
        public static string CompactWhitespaces(string text)
        {
            // \s also matches tabs and line breaks, so " a\t\n b " becomes "a b". Null is returned
            // as null.
            return text == null ? null : Regex.Replace(text, @"\s+", " ").Trim();
        }

        /// <summary>
        /// The directions: the structured parts in order, each followed by its free text, then "as needed" (for the
        /// reason) when PRN and the end text. <paramref name="detailedDirections"/> gets the same text.
        /// </summary>
        public static string CalculateDirections(string startText, string postDosageQuantityText, string postDosageUnitText, string postRouteText, string postFrequencyText, string postPrnText, string endText, string dosageQuantity, string dosageUnit, string route, string frequency, string dosageFormDescription, bool isPrn, string prnReason, out string detailedDirections)
        {
            // This overload has no action text, so nulls take the action and post-action slots.
            // dosageFormDescription goes into the modifiers slot, which places it after the
            // frequency text and before the PRN text.
            return CalculateDirections(startText, null, postDosageQuantityText, postDosageUnitText, postRouteText, postFrequencyText, postPrnText, endText, null, dosageQuantity, dosageUnit, route, frequency, dosageFormDescription, isPrn, prnReason, out detailedDirections);
        }

        public static string CalculateDirections(string startText, string postActionText, string postDosageQuantityText, string postDosageUnitText, string postRouteText, string postFrequencyText, string postPrnText, string endText, string action, string dosageQuantity, string dosageUnit, string route, string frequency, string modifiersText, bool isPrn, string prnReason, out string sigText)
        {
            // If not PRN, prn is null and is dropped by the join below. If PRN with an empty
            // reason, it is "as needed"; with the reason "pain", it is "as needed for pain".
            string prn = isPrn ? (string.IsNullOrEmpty(prnReason) ? "as needed" : "as needed for " + prnReason) : null;
            // Null or blank pieces are dropped and each kept piece is trimmed at its ends; spaces
            // inside a piece stay. For example, "Take", "1", "tablet", "by mouth", "twice daily"
            // with PRN for "pain" give "Take 1 tablet by mouth twice daily as needed for pain". If
            // every piece is blank, the result is the empty string.
            sigText = string.Join(" ", new[] { startText, action, postActionText, dosageQuantity, postDosageQuantityText, dosageUnit, postDosageUnitText, route, postRouteText,
                frequency, postFrequencyText, modifiersText, prn, postPrnText, endText }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
            return sigText;
        }

        /// <summary>
        /// The texts derived from the directions: medication record (drug and directions), patient medication and patient
        /// record (directions), pharmacy record (directions with days supply and refills).
        /// </summary>
        public static void CalculateDerivedFields(string startText, string postDosageQuantityText, string postDosageUnitText, string postRouteText, string postFrequencyText, string postPrnText, string endText, string drug, string dosageQuantity, string dosageUnit, string route, string frequency, string dosageFormDescription, bool isPrn, string prnReason, int? days, int? refillQuantity, out string medicationRecord, out string patientMedicationRecord, out string patientRecord, out string pharmacyRecord)
        {
            string todaysSigTextFull;
            // The outputs are renamed on the way: sigText becomes patientMedicationRecord,
            // pharmHelpText becomes pharmacyRecord, and sigTextFull becomes medicationRecord.
            // todaysSigTextFull is discarded. As above, dosageFormDescription fills the modifiers
            // slot.
            CalculateDerivedFields(startText, null, postDosageQuantityText, postDosageUnitText, postRouteText, postFrequencyText, postPrnText, endText, drug, null, dosageQuantity, dosageUnit, route, frequency, dosageFormDescription, isPrn, prnReason, days, refillQuantity,
                out patientMedicationRecord, out pharmacyRecord, out medicationRecord, out todaysSigTextFull);
            // The patient record is the same directions string as the patient medication record.
            patientRecord = patientMedicationRecord;
        }

        /// <summary>
        /// The directions (<paramref name="sigText"/>), the pharmacy help text (directions with days supply and refills),
        /// and the full text with the drug first (<paramref name="sigTextFull"/>, also today's full text).
        /// </summary>
        public static void CalculateDerivedFields(string startText, string postActionText, string postDosageQuantityText, string postDosageUnitText, string postRouteText, string postFrequencyText, string postPrnText, string endText, string drug, string action, string dosageQuantity, string dosageUnit, string route, string frequency, string modifiersText, bool isPrn, string prnReason, int? days, int? refillQuantity, out string sigText, out string pharmHelpText, out string sigTextFull, out string todaysSigTextFull)
        {
            CalculateDirections(startText, postActionText, postDosageQuantityText, postDosageUnitText, postRouteText, postFrequencyText, postPrnText, endText, action, dosageQuantity, dosageUnit, route, frequency, modifiersText, isPrn, prnReason, out sigText);
            // Each suffix is added only when its value is present, and 0 still counts as present.
            // With 30 days and 2 refills, the result is the directions followed by "; days supply
            // 30; refills 2". Empty directions leave the text starting with "; ".
            pharmHelpText = sigText + (days.HasValue ? "; days supply " + days.Value : "") + (refillQuantity.HasValue ? "; refills " + refillQuantity.Value : "");
            // A null drug becomes "". Compacting removes the leading space this would leave, and
            // it also collapses runs of white space inside the pieces, which sigText keeps. For
            // example, "Amoxicillin 500 mg" with "Take 1 tablet" gives "Amoxicillin 500 mg Take 1
            // tablet".
            sigTextFull = CompactWhitespaces((drug ?? "") + " " + sigText);
            // Today's full text is always the same string as sigTextFull.
            todaysSigTextFull = sigTextFull;
        }
    }

    public class SIGDetailFactory : ObjectFactory<SIGDetail>
    {
        /// <summary>
        /// GetAction and the other lookups use factories like this one, built on the detail's own
        /// Context, so the queries run in the same ObjectContext.
        /// </summary>
        public SIGDetailFactory(ObjectContext context) : base(context) { }
    }

    /// <summary>The entity map of SIGDetail (its columns and key).</summary>
    public class SIGDetailMap : EntityMap
    {
        public SIGDetailMap() : base(typeof(SIGDetail)) { }
    }
}
