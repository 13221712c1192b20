/*
 * Declares a patient search by match targets. It returns a tuple that pairs a CommandResult with
 * the list of matching ViewFindPatient entities.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface INewSelfRegisteredAccountService
    {
        (CommandResult, IEntityObjectList<ViewFindPatient>) FindPatient(ObjectContext objContext, PatientMatchTargets targets);
    }
}
