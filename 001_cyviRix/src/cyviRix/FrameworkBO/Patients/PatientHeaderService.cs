/*
 * Assembles a one-patient summary header DTO from demographics, insurance, pharmacies, contacts,
 * appointments, care coordination and clinical decision rule data. GetPatientHeader loads the
 * patient through a stored procedure into a child context, then reads accounts, the
 * advance-directive attachment group, care team contacts and integration partners from that child
 * context. It builds the DTO, then hands it to private Set* helpers that fill the remaining
 * fields. Several helpers query using the DTO's PatientId, so they must run after the initializer.
 * The user setting is loaded once and shared by the age formatting and the rule lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.BusinessObjects.Extensions;
using AppService.Core.Models.Common;
using AppService.Core.Models.Patients;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Util.MobileUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Patients
{
    public class PatientHeaderService: cyviRix.FrameworkBO.Interfaces.Patients.IPatientHeaderService
    {
        /// <summary>
        /// Used twice per header: first to check for an active pregnancy case, then to build
        /// GAToolbar only when one exists; otherwise GAToolbar stays null.
        /// </summary>
        private readonly Services.Pregnancy.Interfaces.IPregnancyCalculatorService _pregnancyCalculatorService;
        private readonly IFndAllergiesService _fndAllergyService;

        public const string LoadFndDemographicsSproc = "LoadFndDemographics";
        
        public PatientHeaderService(Services.Pregnancy.Interfaces.IPregnancyCalculatorService pregnancyCalculatorService,
            IFndAllergiesService fndAllergiesService)
        {
            _pregnancyCalculatorService = pregnancyCalculatorService;
            _fndAllergyService = fndAllergiesService;
        }
        
        /// <summary>
        /// hasLicense is consulted only for integration partners that expose a product code, so
        /// partners without a code are always listed. Some helpers get the child context, while
        /// GetAge, the care coordinator, appointment and rule lookups use the caller's context.
        /// </summary>
        public CommandResult<PatientHeaderDto> GetPatientHeader(ObjectContext context, Guid patientId, Guid currentUserUid, Func<string, bool> hasLicense)
        {
            // The using declaration disposes the child wrapper when the method returns, after
            // every helper has run.
            using var childContext = context.CreateChildContextIfNecessary(nameof(PatientHeaderService));
            var objectContext = childContext.Value;
            
            var patient = objectContext.GetObject<Patient>(LoadFndDemographicsSproc, "@patientUid", patientId, "@asOfDate", null);
            var accounts = objectContext.GetAllLocalObjects<Account>();
            // The qualifier filters only on the advance-directive attachment type, so a single
            // group is taken; when none exists, both advance-directive fields end up null.
            var attachmentGroup = objectContext.GetLocalObject<AttachmentGroup>(new FetchSpecification<AttachmentGroup>
            {
                Qualifier = Qualifier.Format("AttachmentTypeUid", SystemGuid.AttachmentTypeAdvancedDirective)
            });
            var careTeamMembers = objectContext.GetAllLocalObjects<ViewPersonContact>().ToList();

            // Where is lazy, so hasLicense is not called here but when the HieIntegrationPartners
            // Select is materialized with ToList inside the initializer.
            var filteredIntegrationPartners = objectContext
                .GetAllLocalObjects<ListIntegrationPartner>()
                .Where(x =>
                {
                    // Example: a partner with no product code passes; one whose code makes
                    // hasLicense return false is dropped.
                    return !x.TryGetProductCode(out var productCode) || hasLicense(productCode);
                });

            // May be null when no user matches; GetAge and SetCDSRuleProperties both accept a null
            // setting.
            var userSetting = GetUserSetting(context, currentUserUid);
            
            // Balance uses the "C" format, so the currency symbol and separators follow the
            // current culture. HasPortalAccount is true when at least one linked web person has
            // Inactive false.
            var result = new PatientHeaderDto
            {
                PatientId = patientId,
                FullName = patient!.Person.FullName,
                Gender = patient.Person.Gender?.Name,
                BirthGender = patient.Person.BirthGender?.Name,
                GenderIdentity = patient.Person.GenderIdentity?.Name,
                Age = GetAge(patient, context, userSetting),
                DateOfBirth = patient.Person.Birthdate,
                PatientCondition = patient.PrimaryCondition?.Name,
                PatientConditionColor = patient.PrimaryCondition?.Color ?? 0,
                GAToolbar = _pregnancyCalculatorService.HasActivePregnancyCase(context, patientId) ? _pregnancyCalculatorService.GetPregnancyDataQuickView(context, patientId) : null,
                PracticeProvider = patient.Provider?.Person.FullName,
                MedicalRecordNumber = patient.MedicalRecordNumber,
                ExternalId = patient.ExternalID,
                Balance = patient.Person.MainAccount?.AccountBalanceAll.ToString("C"),
                
                Programs = patient.RelPatientProgramPatient
                    .Select(x => new PatientProgramDto
                    {
                        Id = x.PatientProgramUid,
                        Name = x.PatientProgram.Name
                    })
                    .ToList(),
                
                PreferredLanguage = patient.Person.LanguagePreferred?.Name,
                Translator = patient.Person.TranslatorRequired,
                Interpreter = patient.Person.InterpreterRequired,
                HasPortalAccount = patient.Person.RelPatientPersonWebPerson?.FindFirst("Inactive={0}", false) != null,
                ServiceSite = patient?.ServiceSite?.Name,
                AdvancedDirectiveName = attachmentGroup?.Name,
                AdvancedDirectiveAttachmentGroupId = attachmentGroup?.AttachmentGroupUid,
                HieIntegrationPartners = filteredIntegrationPartners
                    .Select(x => new IntegrationPartnerDto
                    {
                        Id = x.IntegrationPartnerUid,
                        Name = x.Name
                    })
                    .ToList(),
                PatientDrugAllergyStatus = _fndAllergyService.GetPatientAllergyStatus(context, SystemGuid.HistoryGroupDrugAllergy, patientId, Guid.Empty)
            };

            // Order matters only in that each helper needs dto.PatientId already set; the helpers
            // write disjoint fields.
            SetCareCoordinator(result, patient, context);
            SetPrimaryAndSecondaryInsurance(context, result, accounts);
            SetPharmarcyFields(result, patient);
            SetContactFields(result, careTeamMembers, context, patient);
            SetAppointmentFields(context, result);
            SetCDSRuleProperties(context, result, userSetting);

            return result;
        }

        /// <summary>
        /// An active record is one effective on or before now and either unexpired or expiring
        /// later. Ascending sort on EffectiveDate, then LastModifiedDate, makes the
        /// earliest-effective record the displayed coordinator. Example: three active records with
        /// coordinators give AdditionalCoordinators = 2.
        /// </summary>
        private void SetCareCoordinator(PatientHeaderDto dto, Patient patient, ObjectContext objectContext)
        {
            var spec = new FetchSpecification<PatientCareManagement>();
            spec.Qualifier = Qualifier.Format("PatientUid = {0} and EffectiveDate <= {1} and (ExpirationDate=null or ExpirationDate > {1})", dto.PatientId, DateTime.Now);
            spec.SortOrderings = new[]
            {
                new PropertyComparer("EffectiveDate", SortDirection.Ascending),
                new PropertyComparer("LastModifiedDate", SortDirection.Ascending)
            };
            // Records without a coordinator are removed after the fetch, so they neither display
            // nor count toward AdditionalCoordinators; if none remain, CareCoordinator is left
            // unset.
            var careManagements = objectContext.GetObjects<PatientCareManagement>(spec).Where(x => x.CareCoordinator != null).ToList();
            if (!careManagements.Any())
            {
                return;
            }
            var careManagement = careManagements.First();
            dto.CareCoordinator = new CareCoordinatorDto
            {
                FullName = careManagement.CareCoordinator?.Person?.FullName,
                PhoneNumber = careManagement.CareCoordinator?.Person?.Phone1?.PhoneNumber,
                AdditionalCoordinators = careManagements.Count() > 1 ? careManagements.Count() - 1 : 0
            };
        }
        
        /// <summary>
        /// Flattens every insurance of every period of every account into one DTO each. Each
        /// mapping runs its own eligibility query, so the number of queries grows with the number
        /// of insurances.
        /// </summary>
        private void SetPrimaryAndSecondaryInsurance(ObjectContext objectContext, PatientHeaderDto dto, IEnumerable<Account> accounts)
        {
            var accountInsurances = accounts
                .SelectMany(x => x.AccountPeriodAccount.SelectMany(y => y.AccountInsuranceAccountPeriod)).ToList();

            dto.Insurances = accountInsurances.Select(z =>
            {
                return this.MapPatientHeaderInsuranceDto(objectContext, z);
            })
                .ToList();
        }
        
        /// <summary>
        /// The pharmacy with the lowest DisplayOrder becomes the primary name and zip.
        /// AdditionalPharmacies is count minus one, floored at zero: 3 pharmacies give 2, and 0 or
        /// 1 give 0.
        /// </summary>
        private void SetPharmarcyFields(PatientHeaderDto dto, Patient patient)
        {
            var pharmacy = patient.PatientPharmacyPatient
                .OrderBy(x => x.DisplayOrder).FirstOrDefault();
            if (pharmacy != null)
            {
                dto.PharmacyName = pharmacy?.Pharmacy?.Name;
                dto.PharmacyZipCode = pharmacy?.Pharmacy?.Address?.Zip;
            }

            var additionalPharmacies = patient.PatientPharmacyPatient.Count;
            dto.AdditionalPharmacies = additionalPharmacies > 1 ? additionalPharmacies - 1 : 0;

            // The full list uses the same DisplayOrder sort. The phone falls back from Phone1 to
            // Phone2 to Phone3 and is null if all three are missing.
            dto.Pharmacies = patient.PatientPharmacyPatient.OrderBy(x => x.DisplayOrder).Select(x =>
            {
                return new PatientHeaderPharmacyDto
                {
                    Name = x.Pharmacy.Name,
                    Address = x.Pharmacy.Address.FullAddressSingleLine,
                    PhoneNumber = x.Pharmacy.Phone1?.PhoneNumber ?? x.Pharmacy.Phone2?.PhoneNumber ?? x.Pharmacy.Phone3?.PhoneNumber,
                    ZipCode = x.Pharmacy.Address.Zip
                };
            }).ToList();
        }
        
        private void SetContactFields(PatientHeaderDto dto, List<ViewPersonContact> contacts, ObjectContext objectContext, Patient patient)
        {
            dto.PatientContactEmail = patient.Person.GetFirstEmailAddress();
            dto.PatientContactPhoneNumber = patient.Person.PreferredPhoneNumber()?.PhoneNumber;
            // True when the PreferredContactMethod string contains the character '1' anywhere; a
            // null method yields false.
            dto.IsPreferredContact = patient.Person.PreferredContactMethod?.Contains('1') == true;
            // With no contacts, Contacts is left unassigned rather than set to an empty list.
            if (!contacts.Any())
            {
                return;
            }

            dto.Contacts = contacts.Select(x => new PatientHeaderContactPersonDto
            {
                FullName = x.FullName,
                PhoneNumber = x.Phone1?.PhoneNumber ?? x.Phone2?.PhoneNumber ?? x.Phone3?.PhoneNumber ?? x.Phone4?.PhoneNumber,
                Relationship = x.Relationship
            }).ToList();
        }
        
        /// <summary>
        /// Each of the three queries is limited to one row. An appointment starting exactly now
        /// counts as the last one, because the next-appointment query uses a strict greater-than.
        /// </summary>
        private void SetAppointmentFields(ObjectContext objectContext, PatientHeaderDto dto)
        {
            var lastAppointmentSpec = new FetchSpecification<Appointment>();
            lastAppointmentSpec.Qualifier = Qualifier.Format("PatientUid = {0} and StartDateTime <= {1}", dto.PatientId, DateTime.Now);
            lastAppointmentSpec.SortOrderings = new[]
            {
                new PropertyComparer("StartDateTime", SortDirection.Descending)
            };
            lastAppointmentSpec.FetchLimit = 1;
            var appointment = objectContext.GetObjects<Appointment>(lastAppointmentSpec);
            if (appointment != null && appointment.Count > 0)
            {
                dto.LastAppointmentDate = appointment[0].StartDateTime;
            }
            
            var nextAppointmentSpec = new FetchSpecification<Appointment>();
            nextAppointmentSpec.Qualifier = Qualifier.Format("PatientUid = {0} and StartDateTime > {1}", dto.PatientId, DateTime.Now);
            nextAppointmentSpec.SortOrderings = new[]
            {
                new PropertyComparer("StartDateTime", SortDirection.Ascending)
            };
            nextAppointmentSpec.FetchLimit = 1;
            var nextAppointment = objectContext.GetObjects<Appointment>(nextAppointmentSpec);
            if (nextAppointment != null && nextAppointment.Count > 0)
            {
                dto.NextAppointmentDate = nextAppointment[0].StartDateTime;
            }
            
            // Most Recent EM Visit
            var emvisitSpec = new FetchSpecification<Visit>();
            // Only visits flagged IsEM = 1 on or before now are considered; ties on VisitDate go
            // to the latest CompletedDate.
            emvisitSpec.Qualifier = Qualifier.Format("PatientUid = {0} and VisitDate <= {1} and IsEM = {2}", dto.PatientId, DateTime.Now, 1);
            emvisitSpec.SortOrderings = new[]
            {
                new PropertyComparer("VisitDate", SortDirection.Descending),
                new PropertyComparer("CompletedDate", SortDirection.Descending)

            };
            emvisitSpec.FetchLimit = 1;
            var visits = objectContext.GetObjects<Visit>(emvisitSpec);
            if (visits != null && visits.Count > 0)
            {
                dto.EMVisitDate = visits[0].VisitDate;
            }
        }
        
        /// <summary>
        /// Picks the largest unit that reads well. Ages under 2 years switch to months, and under 3
        /// months to whole days. From there, 29 days or more become whole weeks, and under 4 days
        /// become whole hours. Examples: 45 days gives 45 / 7 = "6w", 10 days gives "10d", and 50
        /// hours gives "50h".
        /// </summary>
        private string GetAge(Patient patient, ObjectContext objectContext, ListUserSetting userSetting)
        {
            // A missing date is replaced by NeoDate.Null before both dates go to PrmDateTimeUtil.
            var birthDate = patient.Person.Birthdate.HasValue ? patient.Person.Birthdate : NeoDate.Null;
            var deathDate = patient.Person.Deathdate.HasValue ? patient.Person.Deathdate : NeoDate.Null;

            var displayAge = PrmDateTimeUtil.GetAgeYears(birthDate, deathDate);
            var ageLabel = "y";
            var minorAgeLabel = "";
            if (displayAge < 2)
            {
                displayAge = PrmDateTimeUtil.GetAgeMonths(birthDate, deathDate);
                ageLabel = "m";
                if (displayAge < 3)
                {
                    // Derive days
                    var displayAgeAsSpan = PrmDateTimeUtil.GetAgeAsTimeSpan(birthDate, deathDate);
                    displayAge = (int)Math.Floor(displayAgeAsSpan.TotalDays);
                    ageLabel = "d";
                    if (displayAge >= 29)
                    {
                        displayAge = displayAge / 7;
                        ageLabel = "w";
                    }
                    else if (displayAge < 4)
                    {
                        displayAge = (int)Math.Floor(displayAgeAsSpan.TotalHours);
                        ageLabel = "h";
                    }
                }
            }
            else if (userSetting != null && userSetting.HomepageDisplayAgeYearsMonths)
            {
                // Applies only at 2 years or more when the user setting asks for years and months.
                // Example: a month count of 64 gives 64 % 12 = 4, so "5y" becomes "5y 4m"; a
                // remainder of 0 adds nothing.
                var remainingMonths = PrmDateTimeUtil.GetAgeMonths(birthDate, deathDate) % 12;
                if (remainingMonths != 0)
                {
                    minorAgeLabel = $" {remainingMonths}m";
                }
            }
            return $"{displayAge}{ageLabel}{minorAgeLabel}";
        }
        
        /// <summary>
        /// Finds the UserPRM whose PersonUid equals currentUserUid. The large Settings property is
        /// fetched explicitly because UserSetting is read from it. Returns null when no such user
        /// exists.
        /// </summary>
        private ListUserSetting GetUserSetting(ObjectContext objectContext, Guid currentUserUid)
        {
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition(UserPRM.PropertyNames.PersonUid, currentUserUid);

            var spec = new FetchSpecification(typeof(UserPRM))
            {
                Qualifier = qualifier.Qualifer,
                IncludeLargeProperties = new [] { nameof(UserPRM.Settings) }
            };

            var result = objectContext.GetObject<UserPRM>(spec);
            if(result == null) { return null; }
            return result.UserSetting;
        }
        
        /// <summary>
        /// Takes the first eligibility row for the insurance's account period. When there is none,
        /// the status falls back to EligibilityPlanStatuses.Unknown, and Name is null if no plan is
        /// linked.
        /// </summary>
        private PatientHeaderInsuranceDto MapPatientHeaderInsuranceDto(ObjectContext objectContext, AccountInsurance accountInsurance)
        {
            var eligibilityDateSpec = new FetchSpecification<ViewAccountPeriodEligibilityDate>(objectContext);
            eligibilityDateSpec.Qualifier = Qualifier.Format("AccountPeriodUid = {0}", accountInsurance.AccountPeriodUid);
            var eligibilityDate = objectContext.GetObjects<ViewAccountPeriodEligibilityDate>(eligibilityDateSpec).FirstOrDefault();
            var result = new PatientHeaderInsuranceDto
            {
                Name = accountInsurance.PersonInsurancePlan?.InsurancePlanName,
                EligibilityStatus = eligibilityDate != null ? (int)eligibilityDate.EligibilityStatus : (int)EligibilityPlanStatuses.Unknown
            };

            return result;
        }
        
        /// <summary>
        /// The rule id, name and procedure list all come from the user's setting.
        /// CDSRuleProcedureList stays unset when the rule has no procedure relation.
        /// </summary>
        private void SetCDSRuleProperties(ObjectContext objectContext, PatientHeaderDto dto, ListUserSetting userSetting)
        {
            dto.HmRuleId = userSetting?.HMRule?.HMRuleUid;
            dto.CDSRule = userSetting?.HMRule?.Name;
            var cdsProcedures = userSetting?.HMRule?.RelHMRuleProcedureHMRule;
            if (cdsProcedures != null)
            {
                dto.CDSRuleProcedureList = cdsProcedures.Select(x => x.ProcedureUid).ToList();
            }

            // With no rule, or an empty Guid, the patient-specific lookup is skipped, so
            // HasPatientHmRule and IsCDSRuleOverdue keep their defaults.
            if (!dto.HmRuleId.HasValue || dto.HmRuleId == Guid.Empty)
            {
                return;
            }
            var spec = new FetchSpecification<PatientHMRule>();
            spec.Qualifier = Qualifier.Format("HMRuleUid = {0} and PatientUid = {1}", dto.HmRuleId, dto.PatientId);
            var patientCdsRule = objectContext.GetObject<PatientHMRule>(spec);
            dto.HasPatientHmRule = patientCdsRule != null;
            // A found patient rule whose IsDue is null is treated as not overdue.
            dto.IsCDSRuleOverdue = patientCdsRule?.IsDue ?? false;
        }
    }
}
