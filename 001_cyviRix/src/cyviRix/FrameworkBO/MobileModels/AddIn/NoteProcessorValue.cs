/*
 * Note processor entry with a Guid key and two untyped values, compared by content rather than by
 * reference.
 */
using System;

namespace AppService.Core.Models.AddIn
{
    public class NoteProcessorValue : NoteProcessorEntry
    {
        public Guid Key { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }

        /// <summary>
        /// Status is not compared; object.Equals counts two null values as equal and otherwise
        /// defers to the first value's own Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var value = obj as NoteProcessorValue;
            if (value == null)
            {
                return false;
            }

            return this.Type == value.Type
                && this.Name == value.Name
                && this.Key == value.Key
                && object.Equals(this.Value1, value.Value1)
                && object.Equals(this.Value2, value.Value2);
        }

        /// <summary>
        /// Hashes only fields that Equals also checks, so equal entries hash alike; a null value
        /// adds 0, and unchecked lets the multiply by 397 wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = this.Key.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.Value1 != null ? this.Value1.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Value2 != null ? this.Value2.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
