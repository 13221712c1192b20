/*
 * Holds table display settings, which default to a visible border, a visible header and five
 * columns.
 */
namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos.TableDtos
{
    public class CSF_TableFormattingOptions
    {
        public bool ShowBorder { get; set; } = true;
        public bool ShowHeader { get; set; } = true;
        public int Columns { get; set; } = 5;
    }
}
