/*
 * Holds one detail row of a batch process: its own key, the parent batch key, Uid and Uid2, a
 * Selected flag, error text and two XML strings.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class BatchProcessDetailDto
    {
        public Guid BatchProcessDetailUid { get; set; }
        public Guid BatchProcessUid { get; set; }        
        public Guid Uid { get; set; }
        public Guid Uid2 { get; set; }
        public bool Selected { get; set; }
        public string Error { get; set; }
        public string IntermediateXml { get; set; }
        public string DetailXml { get; set; }
    }
}
