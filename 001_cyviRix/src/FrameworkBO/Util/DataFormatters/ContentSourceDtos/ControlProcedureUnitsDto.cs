/*
 * Combines a checkbox, a looked-up record, a numeric amount and a note for one procedure unit. It
 * renders them either as an XML element with nested children or as a one-line readable summary.
 */
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using System.Xml.Linq;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos
{
    public class ControlProcedureUnitsDto : IFormattingModelDto
    {
        public string name { get; set; }
        public UnitTypes unitType { get; set; }
        public CheckBoxDto CheckboxDto { get; set; }

        //finds a record for one element
        public FindTextControlDto FindTextControlDto { get; set; }

        //value for the "unit amount"
        public NumericUpDownDto NumericUpDownDto { get; set; }

        //value for the note section
        public NoteDto NoteDto { get; set; }

        public override string ToString()
        {

            // Each part is optional: first the record text, then the amount and unit name unless
            // units are NotVisible, then the note in brackets. For example, value "Swab", 3,
            // Minutes and note "left" give "Swab 3 Minutes (left)"; without a note the text ends
            // in a space.
            string str = (FindTextControlDto != null && !string.IsNullOrEmpty(this.FindTextControlDto.value) ? this.FindTextControlDto.value + " " : string.Empty) +
                (unitType != UnitTypes.NotVisible && this.NumericUpDownDto != null ? this.NumericUpDownDto.value.ToString() + " " + unitType.ToString() + " " : string.Empty) +
                (this.NoteDto == null || string.IsNullOrEmpty(this.NoteDto.value) ? string.Empty : "(" + this.NoteDto.value + ")");
            return str;
        }

        public XElement ToXElement()
        {
            XElement xControlProcedureUnits = new XElement("ControlProcedureUnits");

            xControlProcedureUnits.SetAttributeValue("Name", name ?? string.Empty);
            xControlProcedureUnits.SetAttributeValue("Units", unitType.ToString());

            // Children are added through the shared helper in a fixed order: checkbox, record,
            // amount, note.
            ContentSourceUtil.AddXElementIfNotNull(ref xControlProcedureUnits, CheckboxDto);
            ContentSourceUtil.AddXElementIfNotNull(ref xControlProcedureUnits, FindTextControlDto);
            ContentSourceUtil.AddXElementIfNotNull(ref xControlProcedureUnits, NumericUpDownDto);
            ContentSourceUtil.AddXElementIfNotNull(ref xControlProcedureUnits, NoteDto);

            return xControlProcedureUnits;
        }

        /// <summary>
        /// Members start at 1, so an unset unitType is 0. That value is not NotVisible, so it
        /// prints as "0" after the amount.
        /// </summary>
        public enum UnitTypes
        {
            NotVisible = 1,
            Units = 2,
            Minutes = 3
        }
    }
}
