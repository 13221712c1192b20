using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    /// <summary>One code of a concept in one coding system, in the terminology service's order (Sequence).</summary>
    public class Coding
    {
        public int Sequence { get; set; }
        public CodingSystemName CodingSystemName { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public List<HccInfo> HccInfo { get; set; }
    }

    /// <summary>The risk-adjustment (HCC) data of an ICD-10 code.</summary>
    public class HccInfo
    {
        public decimal HCCCommunityFactors { get; set; }
        public int HCCModelCat { get; set; }
    }
}
