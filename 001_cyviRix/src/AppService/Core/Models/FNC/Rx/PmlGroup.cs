/*
 * One group of the patient medication list: its parent path, its header rows, and its subgroups of
 * medications.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FNC.Rx
{
    public class PmlGroup
    {
        public List<PmlGroupHeader> Headers { get; set; }
        public string ParentPath { get; set; }
        public List<PmlSubgroup> Subgroups { get; set; }
    }
}
