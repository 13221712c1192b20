/*
 * Declares a factory that builds a HistoryDetailsLinearDto from a PatientHistory and a Visit.
 */
using AppService.Core.Models.FND.History;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces.FND.History
{
    public interface IFndPatientHistoryFactory
    {
        HistoryDetailsLinearDto CreatePatientHistoryDetailDto(PatientHistory patientHistory, Visit visit);
    }
}
