/*
 * Produces a ClearGage single-sign-on URL for a patient. GetClearGageUrl first passes the
 * credentials in ParametersDTO to the repository and loads the local patient. It then maps the
 * patient into a ClearGage SSO Patient, plus a Guarantor when someone other than the patient is
 * responsible for the main account. Finally it asks the repository for the URL matching
 * typeOfCall. Every unmet precondition yields an empty string rather than null.
 */
using ClearGage.SSO;
using FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using Neo.Core;
using Neo.Framework;
using System;
using System.Net.Http;
using Patient = ClearGage.SSO.Patient;

namespace cyviRix.FrameworkBO.WebServices
{
	/// <summary>
	/// Lets callers depend on URL generation without referring to a concrete repository.
	/// </summary>
	public interface IClearGageService
	{
		string GetClearGageUrl(ObjectContext objectContext, ParametersDTO parameters);
	}

	public class ClearGageService : IClearGageService
	{
		/// <summary>
		/// Set once by a constructor and reused for every request made through this instance.
		/// </summary>
		private readonly IClearGageRepository clearGageRepository;

		/// <summary>
		/// The parameterless constructor creates the concrete ClearGageRepository. The other
		/// constructor accepts any IClearGageRepository, for example a test double.
		/// </summary>
		public ClearGageService()
		{
			this.clearGageRepository = new ClearGageRepository();
		}

		public ClearGageService(IClearGageRepository clearGageRepository)
		{
			this.clearGageRepository = clearGageRepository;
		}

		private bool SetupClearGageRepository(ParametersDTO parameters)
		{
			// All four of clientID, username, password and key must be non-empty. If any is
			// missing, SetParameters is not called and false is returned.
			if (!string.IsNullOrEmpty(parameters.clientID)
				&& !string.IsNullOrEmpty(parameters.username)
				&& !string.IsNullOrEmpty(parameters.password)
				&& !string.IsNullOrEmpty(parameters.key))
			{
				this.clearGageRepository.SetParameters(parameters);
				return true;
			}
			return false;
		}

		public string GetClearGageUrl(ObjectContext objectContext, ParametersDTO parameters)
		{
			var url = "";
			var p = new Patient();
			Guarantor g = null;

			if (!this.SetupClearGageRepository(parameters))
				return url;

			if (!string.IsNullOrEmpty(parameters.typeOfCall))
			{
				Prm.BusinessObject.Patient pt = null;
				// A null or empty patientUid skips the lookup and the switch, so the result stays
				// empty.
				if (parameters.patientUid != null && parameters.patientUid != Guid.Empty)
				{
					pt = new Prm.BusinessObject.PatientFactory(objectContext).FindUnique("PersonUid = {0}", parameters.patientUid);
					p = this.MapPatientToClearGagePatient(pt);
					var ar = pt.Person.MainAccount;
					if (ar != null)
					{
						// A guarantor is sent only when the responsible party is not the patient.
						// For a self-responsible account, or when there is no main account, g
						// stays null.
						if (ar.ResponsiblePartyRelationshipUid != Prm.BusinessObject.SystemGuid.Relationship_Self)
						{
							g = this.MapGuarantorToClearGageGuarantor(ar);
						}
					}

					#region Switch statement

					// PatientDashboard is the only recognised value. Any other typeOfCall falls
					// through and returns the empty string.
					switch (parameters.typeOfCall)
					{
						case "PatientDashboard":
							{
								if (p != null)
								{
									url = this.clearGageRepository.GetPatientDashboard(p, g);
								}
								break;
							}
					}

					#endregion
				}
			}

			return url;
		}

		private Patient MapPatientToClearGagePatient(Prm.BusinessObject.Patient p)
		{

			Patient patient = new Patient();
			patient.PatientId = p.ExternalID;
			patient.LastName = p.Person.LastName;
			patient.FirstName = p.Person.FirstName;
			// ToShortDateString formats with the current thread culture, so the birthdate text
			// depends on the server's locale.
			patient.BirthDate = p.Person.Birthdate.ToShortDateString();
			// Address fields are set only when the person has a primary address; otherwise they
			// keep the Patient defaults.
			if (p.Person.Address1 != null)
			{
				patient.Address1 = p.Person.Address1?.Address1;
				patient.Address2 = p.Person.Address1?.Address2;
				patient.City = p.Person.Address1?.City;
				patient.State = p.Person.Address1?.State;
				patient.Zip = p.Person.Address1?.Zip;
			}
			patient.Phone = p.Person.Phone1?.PhoneNumber;
			patient.EmailAddress = p.Person.Email1;

			return patient;
		}

		private Guarantor MapGuarantorToClearGageGuarantor(Prm.BusinessObject.Account account)
		{

			Guarantor g = new Guarantor();
			// Without a responsible party, an empty Guarantor is returned rather than null, and
			// the caller passes it on to the repository.
			if (account.AccountResponsibleParty != null)
			{
				g.PatientId = account.AccountResponsibleParty.ExternalID;
				g.LastName = account.AccountResponsibleParty.Person.LastName;
				g.FirstName = account.AccountResponsibleParty.Person.FirstName;
				g.BirthDate = account.AccountResponsibleParty.Person.Birthdate.ToShortDateString();
				if (account.AccountResponsibleParty.Person.Address1 != null)
				{
					g.Address1 = account.AccountResponsibleParty.Person.Address1.Address1;
					g.Address2 = account.AccountResponsibleParty.Person.Address1.Address2;
					g.City = account.AccountResponsibleParty.Person.Address1.City;
					g.State = account.AccountResponsibleParty.Person.Address1.State;
					g.Zip = account.AccountResponsibleParty.Person.Address1.Zip;
				}
				if (account.AccountResponsibleParty.Person.Phone1 != null)
				{
					g.Phone = account.AccountResponsibleParty.Person.Phone1.PhoneNumber;
				}
				if (account.AccountResponsibleParty.Person.Email1 != null)
				{
					g.EmailAddress = account.AccountResponsibleParty.Person.Email1;
				}
			}

			return g;
		}
	}
}
