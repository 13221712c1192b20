/*
 * Manages links between a person and a patient for portal access: finding them, creating or
 * reactivating them, disabling them, and marking them PatientIsAdult once the patient reaches the
 * legal age to consent. The constructor reads the legal-age product parameter into a static field.
 * That field is shared by every instance and holds the value from the most recent construction,
 * and -1 turns all age-based work off. For the batch path, GetActiveAgeToConsentEntriesByDate
 * selects active, non-exempt links whose patients came of age within a date window, and
 * ValidateAndUpdateRelPatientPersonWeb then applies the adult rule to each. Only
 * ValidateAndSavePersonEntries saves; the other methods change entities in the shared object
 * context and leave saving to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace FrameworkBO.Util.PatientPortal
{
    public class RelPatientPersonWebRepository
    {
        private readonly RelPatientPersonWebFactory _relPatientPersonWebFactory;
        /// <summary>
        /// Overwritten by every constructor call. A value of -1 disables
        /// RemoveAllPortalAccessDueToAgebyDate, GetRemoveAccessPreview and
        /// ValidateAndSavePersonEntries.
        /// </summary>
        private static int _legalAgeToConsent;
        private readonly ObjectContext _objectContext;

        public RelPatientPersonWebRepository(ObjectContext objectContext)
        {
            _objectContext = objectContext;
            var lpp = new ListProductParameterFactory(_objectContext);
            // The FindFirst result is dereferenced directly, so the legal-age parameter row must
            // exist.
            _legalAgeToConsent = lpp.FindFirst(
                "ProductParameterUid={0} ",
                SystemGuid.ProductParameter_LegalAgeToConsent).IntegerValue;

            _relPatientPersonWebFactory = new RelPatientPersonWebFactory(_objectContext);
        }

        /// <summary>
        /// Returns only active links (Inactive = 0) for the person, read without locks, with
        /// person, person web and patient data loaded alongside.
        /// </summary>
        public IEnumerable<RelPatientPersonWeb> Get(Guid personId)
        {
            var qualifier = Qualifier.Format(
                "PersonUid = {0} and Inactive = 0",
                personId);

            var fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(RelPatientPersonWeb), true));
            fetchSpecification.Qualifier = qualifier;
            fetchSpecification.NoLock = true;
            fetchSpecification.Spans = new[] { "Person", "Person.PersonWeb", "Person.Patient"};

            return _objectContext.GetObjects(fetchSpecification, false, GetObjectsRules.NoParameters, -1).Cast<RelPatientPersonWeb>();
        }

        /// <summary>
        /// Has no Inactive filter, so it can return a disabled link.
        /// </summary>
        public RelPatientPersonWeb Get(Guid personUid, Guid patientUid)
        {
            return _relPatientPersonWebFactory.FindFirst(
                "PersonUid={0} and PatientUid = {1}",
                personUid,
                patientUid);
        }

        /// <summary>
        /// Reactivates an existing link, or creates one with the caller's contact, setting it to
        /// ActiveIsPortal and stamping UTC time. The change stays pending in the object context.
        /// </summary>
        public RelPatientPersonWeb CreateActivateRelationship(Guid personUid, Guid patientUid, Guid? personContactNull = null)
        {
            var relationship = _relPatientPersonWebFactory.FindFirst("PersonUid={0} and PatientUid={1}", personUid, patientUid);

            if (relationship == null)
            {
                relationship = _relPatientPersonWebFactory.CreateObject();
                relationship.PersonUid = personUid;
                relationship.PatientUid = patientUid;
                relationship.Inactive = RelPatientPersonWeb.Inactives.ActiveIsPortal;
                relationship.LastModifiedDate = DateTime.UtcNow;
                // A null contact formats as an empty string, so TryParse fails and Guid.Empty is
                // stored. The contact is only set on creation; an existing link keeps its contact.
                Guid.TryParse(personContactNull.ToString(), out var temp);
                relationship.PersonContactUid = temp;
            }
            else
            {
                relationship.Inactive = RelPatientPersonWeb.Inactives.ActiveIsPortal;
                relationship.LastModifiedDate = DateTime.UtcNow;
            }

            return relationship;
        }

        /// <summary>
        /// Returns null and creates nothing when no link exists.
        /// </summary>
        public RelPatientPersonWeb DisableRelationship(Guid personUid, Guid patientUid, RelPatientPersonWeb.Inactives reason = RelPatientPersonWeb.Inactives.Inactive)
        {
            var relationship = _relPatientPersonWebFactory.FindFirst("PersonUid={0} and PatientUid={1}", personUid, patientUid);

            if (relationship != null)
            {
                relationship.Inactive = reason;
                relationship.LastModifiedDate = DateTime.UtcNow;
            }

            return relationship;
        }

        /// <summary>
        /// Always returns true. It marks qualifying links in memory but does not save them.
        /// </summary>
        public bool RemoveAllPortalAccessDueToAgebyDate(DateTime today, DateTime lastRun)
        {
            if(_legalAgeToConsent != -1)
            {
                var relPatientPersonWebs = GetActiveAgeToConsentEntriesByDate(today, lastRun);

                foreach(var entry in relPatientPersonWebs)
                {
                    ValidateAndUpdateRelPatientPersonWeb(entry);
                }
            }

            return true;
        }

        /// <summary>
        /// Read-only counterpart of the batch update, using today's date. It keeps links that are
        /// not self-links and whose patient's age is at or above the legal age.
        /// </summary>
        public IEnumerable<RelPatientPersonWeb> GetRemoveAccessPreview(DateTime lastRunDateTime)
        {
            var relPatientPersonWebs = new List<RelPatientPersonWeb>();

            if(_legalAgeToConsent != -1)
            {
                var entries = GetActiveAgeToConsentEntriesByDate(DateTime.Today, lastRunDateTime);

                foreach(var entry in entries)
                {
                    if(entry.PersonUid != entry.PatientUid && entry.Patient.AgeInYears >= _legalAgeToConsent)
                    {
                        relPatientPersonWebs.Add(entry);
                    }
                }
            }

            return relPatientPersonWebs;
        }

        /// <summary>
        /// Saves the whole object context, including any unrelated pending changes in it.
        /// </summary>
        public bool ValidateAndSavePersonEntries(Guid personId)
        {
            if(_legalAgeToConsent != -1)
            {
                var personEntries = Get(personId);
                
                foreach(var entry in personEntries)
                {
                    ValidateAndUpdateRelPatientPersonWeb(entry);
                }

                _objectContext.SaveChanges();
            }

            return true;
        }

        private RelPatientPersonWeb ValidateAndUpdateRelPatientPersonWeb(RelPatientPersonWeb relPatientPersonWeb)
        {
            // Self-links, where the person is the patient, are never deactivated. A null
            // PatientPerson also skips the link.
            if (
                relPatientPersonWeb.PersonUid != relPatientPersonWeb.PatientUid &&
                relPatientPersonWeb.Patient.PatientPerson != null)
            {
                // IgnoreAge exempts a link even when the patient is an adult.
                if (
                    relPatientPersonWeb.Patient.PatientPerson.Person.Birthdate != null &&
                     relPatientPersonWeb.Patient.AgeInYears >= _legalAgeToConsent &&
                     relPatientPersonWeb.IgnoreAge == false)
                {
                    relPatientPersonWeb.Inactive = RelPatientPersonWeb.Inactives.PatientIsAdult;
                    relPatientPersonWeb.LastModifiedDate = DateTime.UtcNow;
                }
            }

            return relPatientPersonWeb;
        }

        private IEnumerable<RelPatientPersonWeb> GetActiveAgeToConsentEntriesByDate(DateTime today, DateTime lastRun)
        {
            var relPatientPersonWebEntries = new List<RelPatientPersonWeb>();
            
            // A lastRun of DateTime.MinValue means there was no earlier run. The lower bound stays
            // at the minimum, so every birthdate up to the cutoff qualifies.
            if (lastRun ==  DateTime.MinValue)
            {
                lastRun = lastRun.Date;
            } 
            else
            {
                // Moves the previous run back by the legal age. With an age of 18, a run on some
                // day in year Y becomes that day in year Y−18.
                var lastBirthday = lastRun.AddYears(-_legalAgeToConsent);
                lastRun = lastBirthday.Date;
            }                
                        
            // Birthdates on or before today minus the legal age belong to patients who have
            // reached it. Combined with the lower bound, this selects patients who came of age
            // after the last run and up to today.
            var legalAgeBirthday = today.AddYears(-_legalAgeToConsent);
            today = legalAgeBirthday.Date;
            
            var dq = new DynamicQualifier();
            // The query is limited to active links that are not age-exempt.
            dq.AppendCondition("Inactive", 0);
            dq.AppendCondition("IgnoreAge", 0);
            dq.BeginGroupCondition();
            dq.AppendCondition("Patient.PatientPerson.Person.Birthdate", DynamicQualifier.ComparisonType.LessOrEqual, today);
            dq.AppendCondition("Patient.PatientPerson.Person.Birthdate", DynamicQualifier.ComparisonType.GreaterThan, lastRun);
            dq.EndGroupCondition();

            var fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(RelPatientPersonWeb), true));
            fetchSpecification.Qualifier = dq.Qualifer;
            fetchSpecification.NoLock = true;
            // Loads Patient.PatientPerson so the later adult check can read it without further
            // fetches.
            fetchSpecification.Spans = new[] { "Person", "Person.PersonWeb", "Person.Patient", "Patient.PatientPerson"};
            var cache = _objectContext.GetObjects(fetchSpecification, false, GetObjectsRules.NoParameters, -1);

            foreach(RelPatientPersonWeb relPatientPersonWeb in cache)
            {
                relPatientPersonWebEntries.Add(relPatientPersonWeb);
            }

            return relPatientPersonWebEntries;
        }
    }
}
