/*
 * Groups a table's header row, body rows and formatting options; each is created up front, so none
 * starts null.
 */
using System.Collections.Generic;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos.TableDtos
{
    public class CSF_TableDto
    {
        public CSF_RowDto Header { get; set; } = new CSF_RowDto();
        public List<CSF_RowDto> Rows { get; set; } = new List<CSF_RowDto>();
        public CSF_TableFormattingOptions Options { get; set; } = new CSF_TableFormattingOptions();
    }
}
