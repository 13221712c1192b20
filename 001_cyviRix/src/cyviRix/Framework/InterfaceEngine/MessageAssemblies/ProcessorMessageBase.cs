using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.Framework.InterfaceEngine.MessageAssemblies
{
    /// <summary>
    /// Base of the interface engine's message processors: the object context a message is
    /// processed in and the patient lookup the processors share.
    /// </summary>
    public class ProcessorMessageBase
    {
        protected ObjectContext ObjectContext { get; private set; }

        public void SetObjectContext(ObjectContext objectContext)
        {
            ObjectContext = objectContext;
        }

        /// <summary>
        /// Finds the one active patient the targets name: by MedicalRecordNumber when given,
        /// otherwise by LastName, FirstName and BirthDate together. False, with the reason, when no
        /// criteria are given or none or several patients match.
        /// </summary>
        public bool FindPatient(PatientMatchTargets targets, out Patient patient, out string notFoundMessage)
        {
            patient = null;
            IDictionary<string, string> values = targets?.KeyValuePairs ?? new Dictionary<string, string>();
            List<Patient> matches;
            if (TryGet(values, "MedicalRecordNumber", out string medicalRecordNumber))
            {
                matches = new PatientFactory(ObjectContext).Find("MedicalRecordNumber = {0} and Inactive = 0", medicalRecordNumber).ToList();
            }
            else if (TryGet(values, "LastName", out string lastName) && TryGet(values, "FirstName", out string firstName)
                && TryGet(values, "BirthDate", out string birthDateText) && DateTime.TryParse(birthDateText, out DateTime birthDate))
            {
                matches = new PersonFactory(ObjectContext).Find("LastName = {0} and FirstName = {1}", lastName, firstName)
                    .Where(person => person.Birthdate is NeoDate date && !date.IsNull && date.Value.Date == birthDate.Date)
                    .SelectMany(person => new PatientFactory(ObjectContext).Find("PersonUid = {0} and Inactive = 0", person.PersonUid))
                    .ToList();
            }
            else
            {
                notFoundMessage = "No medical record number, or last name, first name and birth date, to match a patient by.";
                return false;
            }

            if (matches.Count != 1)
            {
                notFoundMessage = matches.Count == 0 ? "No patient matches." : matches.Count + " patients match.";
                return false;
            }
            patient = matches[0];
            notFoundMessage = null;
            return true;
        }

        private static bool TryGet(IDictionary<string, string> values, string key, out string value)
        {
            return values.TryGetValue(key, out value) && !string.IsNullOrWhiteSpace(value);
        }
    }
}
