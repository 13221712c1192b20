/*
 * Declares matching a self-registered account DTO to a patient, returning a matching results
 * object.
 */
using Neo.Core;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public interface ISelfRegisteredAccountPatientMatchService
    {
        NewSelfRegisteredAccountPatientMatchingResults GetPatient(ObjectContext objectContext, IcInteliChartAccountDto updateDto);
    }
}
