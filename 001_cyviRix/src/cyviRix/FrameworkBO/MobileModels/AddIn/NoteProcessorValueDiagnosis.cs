/*
 * Diagnosis suggestion for a patient, holding code strings and a message, compared by content
 * rather than by reference.
 */
using System;

namespace AppService.Core.Models.AddIn
{
    public class NoteProcessorValueDiagnosis : NoteProcessorEntry
    {
        public Guid PatientUid { get; set; }
        public string Loinc { get; set; }
        public string Code9 { get; set; }
        public string Code10 { get; set; }
        public string SuggestionMessage { get; set; }

        /// <summary>
        /// Equal when type, name, patient and all four strings match; Status is not compared, and
        /// string == is ordinal, so a difference in case makes entries unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var value = obj as NoteProcessorValueDiagnosis;
            if (value == null)
            {
                return false;
            }

            return this.Type == value.Type
                && this.Name == value.Name
                && this.PatientUid == value.PatientUid
                && this.Loinc == value.Loinc
                && this.Code9 == value.Code9
                && this.Code10 == value.Code10
                && this.SuggestionMessage == value.SuggestionMessage;
        }

        /// <summary>
        /// Combines the patient Guid and the four strings with the 397 multiplier, using 0 for a
        /// null string; leaving out Type and Name still keeps equal entries hashing alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = this.PatientUid.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.Loinc != null ? this.Loinc.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Code9 != null ? this.Code9.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Code10 != null ? this.Code10.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.SuggestionMessage != null ? this.SuggestionMessage.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
