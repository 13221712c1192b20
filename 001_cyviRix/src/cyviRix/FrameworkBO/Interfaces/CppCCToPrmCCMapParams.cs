/*
 * Parameter bags used when mapping records into Prm objects. Each pairs one source record (a
 * CppCC, VisitCC, VisitHpi, CppHpi or CppPEDescription) with the view lookup row it is matched
 * against, so a mapper can take both through a single argument.
 */
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    public class CppCCToPrmCCMapParams
    {
        public CppCC CC { get; set; }
        public ViewFindCCSymptom CCSymptom { get; set; }
    }

    public class VisitCCToPrmCCMapParams
    {
        public VisitCC CC { get; set; }
        public ViewFindCCSymptom CCSymptom { get; set; }
    }

    public class VisitHpiToPrmCCMapParams
    {
        public VisitHpi Hpi { get; set; }
        public ViewFindCCSymptom CCSymptom { get; set; }
    }

    public class CppHpiToPrmHpiMapParams
    {
        public CppHpi Hpi { get; set; }
        public ViewFindCCSymptomHpi CCSymptomHpi { get; set; }
    }

    public class VisitHpiToPrmHpiMapParams
    {
        public VisitHpi Hpi { get; set; }
        public ViewFindCCSymptomHpi CCSymptomHpi { get; set; }
    }

    public class CppPEDescriptionToPrmPEMapParams
    {
        public CppPEDescription Pe { get; set; }
        public ViewFindPEDescription PeDescription { get; set; }
    }
}
