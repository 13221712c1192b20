using System.Collections.Generic;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos.TableDtos
{
    public class CSF_RowDto
    {
        public List<CSF_CellDto> Columns { get; set; } = new List<CSF_CellDto>();

        /// <summary>
        /// Calculates the total number of columns required for this row.  This num is based upon column spanning.
        /// </summary>
        public int Size
        {
            get
            {
                int size = 0;
                Columns?.ForEach((x) => size += x.ColSpan);
                return size;
            }
        }

    }
}
