using AppService.Core.Models.FacilityPortal;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FacilityPortal
{
    public interface IFacilityPortalPatientProgramService
    {
        /// <summary>Create a new Patient Program account.</summary>
        /// <param name="oc">An active object context.</param>
        /// <param name="personId">GUID of the Person.</param>
        /// <param name="patientProgramId">GUID of the Patient Program.</param>
        /// <returns>
        /// <para>A CreatePatientProgramAccountDto containing the details of the created Patient Program account.</para>
        /// </returns>
        /// <seealso cref="AppService.Core.Models.FacilityPortal.CreatePatientProgramAccountDto"/>
        CommandResult<CreatePatientProgramAccountDto> CreateAccount(ObjectContext oc, Guid personId, Guid patientProgramId);
        
        /// <summary>Delete a Patient Program's User Group.</summary>
        /// <param name="oc">An active object context.</param>
        /// <param name="patientProgramId">GUID of the Patient Program.</param>
        /// <returns>
        /// <para>The name of the User Group that was deleted.</para>
        /// </returns>
        CommandResult<string> DeletePatientProgramUserGroup(ObjectContext oc, Guid patientProgramId);
        /// <summary>
        /// Removes a single person link; unlike the other calls it returns nothing, so failures
        /// cannot come back as a CommandResult.
        /// </summary>
        void DeleteRelation(ObjectContext oc, RelPatientProgramPersonWeb patientProgramPersonWeb);
    }
}
