/*
 * Holds styling flags for a cell's text; each one is off unless set.
 */
namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos.TableDtos
{
    public class CSF_CellFormatDto
    {
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikeout { get; set; }
    }
}
