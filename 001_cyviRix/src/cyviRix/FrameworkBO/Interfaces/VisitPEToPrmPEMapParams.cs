/*
 * Holds plain property pairs, each linking a record to a lookup view row: VisitPE with
 * ViewFindPEDescription, and CppRos or VisitRos with ViewFindRosSystemSymptom.
 */
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    public class VisitPEToPrmPEMapParams
    {
        public VisitPE Pe { get; set; }
        public ViewFindPEDescription PeDescription { get; set; }
    }

    public class CppRosToPrmRosMapParams
    {

        public CppRos Ros { get; set; }

        public ViewFindRosSystemSymptom Symptom { get; set; }
    }
    
    public class VisitRosToPrmRosMapParams
    {
        public VisitRos Ros { get; set; }

        public ViewFindRosSystemSymptom Symptom { get; set; }
    }
}
