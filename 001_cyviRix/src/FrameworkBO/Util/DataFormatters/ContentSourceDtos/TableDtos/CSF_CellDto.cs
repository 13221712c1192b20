/*
 * Holds one table cell's text, its column span (default one) and its styling.
 */
namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos.TableDtos
{
    public class CSF_CellDto
    {
        public string Value { get; set; }
        public int ColSpan { get; set; } = 1;
        public CSF_CellFormatDto Format { get; set; } = new CSF_CellFormatDto();
    }
}
