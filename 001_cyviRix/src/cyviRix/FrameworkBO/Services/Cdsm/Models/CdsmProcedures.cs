/*
 * An incoming procedure list with its version and date; ReconcileCodes compares each Code ignoring
 * case and stores the DisplayName values as aliases in Notes.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Cdsm.Models
{
    public class CdsmProcedures
    {
        public class CdsmLabProcedure
        {
            public string DisplayName { get; set; }
            public string Code { get; set; }
        }

        public IList<CdsmLabProcedure> Procedures { get; set; }
        public string Version { get; set; }
        public string Date { get; set; }
    }
}
