using System;
using System.Linq;
using AppService.Core.Models.FacilityPortal;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FacilityPortal;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.FacilityPortal;
using Neo.Core;

namespace cyviRix.FrameworkBO.FacilityPortal
{
    /// <summary>
    /// A patient program's facility-portal accounts: the persons linked to the program (RelPatientProgramPersonWeb,
    /// through RelPatientProgramPersonWebRepository) with their portal access (PersonWeb). Each call saves its context.
    /// </summary>
    public class FacilityPortalPatientProgramService : IFacilityPortalPatientProgramService
    {
        /// <summary>
        /// Gives the person facility-portal access (a PersonWeb row, keyed by the person, made when there is none) and
        /// links the person to the program (an existing link is made active again).
        /// </summary>
        public CommandResult<CreatePatientProgramAccountDto> CreateAccount(ObjectContext oc, Guid personId, Guid patientProgramId)
        {
            if (new PersonFactory(oc).FindObject(personId) == null)
            {
                return CommandResult.Failure<CreatePatientProgramAccountDto>($"Unable to find the person {personId}.");
            }

            var personWeb = new PersonWebFactory(oc).FindObject(personId);
            if (personWeb == null)
            {
                personWeb = new PersonWebFactory(oc).CreateObject(personId);
            }
            personWeb.FacilityPortalWebAccess = true;
            personWeb.LastModifiedDate = DateTime.UtcNow;

            new RelPatientProgramPersonWebRepository(oc).CreateActivateRelationship(personId, patientProgramId);
            oc.SaveChanges();
            return CommandResult.Success(new CreatePatientProgramAccountDto());
        }

        /// <summary>
        /// Removes every person link of the program (its group of portal users); answers with the program's name.
        /// </summary>
        public CommandResult<string> DeletePatientProgramUserGroup(ObjectContext oc, Guid patientProgramId)
        {
            var program = new ListPatientProgramFactory(oc).FindObject(patientProgramId);
            if (program == null)
            {
                return CommandResult.Failure<string>($"Unable to find the patient program {patientProgramId}.");
            }

            foreach (var link in new RelPatientProgramPersonWebFactory(oc).Find("PatientProgramUid = {0}", patientProgramId).ToList())
            {
                link.Delete();
            }
            oc.SaveChanges();
            return CommandResult.Success(program.Name);
        }

        public void DeleteRelation(ObjectContext oc, RelPatientProgramPersonWeb patientProgramPersonWeb)
        {
            patientProgramPersonWeb.Delete();
            oc.SaveChanges();
        }
    }
}
