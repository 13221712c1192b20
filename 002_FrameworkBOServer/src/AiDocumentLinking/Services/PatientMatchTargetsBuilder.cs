/*
 * Builds patient match criteria, stored as named pairs, through chained calls. Each With method
 * records its value under a fixed key only when the value is not null or whitespace, so blank
 * fields are left out instead of matched as empty. Build returns the instance being filled, not a
 * copy.
 */
using PatientMatchTargets = cyviRix.FrameworkBO.PatientMatchTargets;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    using FrameworkBO.Server.AiDocumentLinking.Interfaces;

    public class PatientMatchTargetsBuilder : IPatientMatchTargetsBuilder
    {
        private PatientMatchTargets _targets = new();

        public IPatientMatchTargetsBuilder WithMedicalRecordNumber(string medicalRecordNumber)
        {
            if (!string.IsNullOrWhiteSpace(medicalRecordNumber))
            {
                _targets.KeyValuePairs["MedicalRecordNumber"] = medicalRecordNumber;
            }

            return this;
        }

        public IPatientMatchTargetsBuilder WithBirthDate(string birthDate)
        {
            if (!string.IsNullOrWhiteSpace(birthDate))
            {
                _targets.KeyValuePairs["BirthDate"] = birthDate;
            }

            return this;
        }

        public IPatientMatchTargetsBuilder WithLastName(string lastName)
        {
            if (!string.IsNullOrWhiteSpace(lastName))
            {
                _targets.KeyValuePairs["LastName"] = lastName;
            }

            return this;
        }

        public IPatientMatchTargetsBuilder WithFirstName(string firstName)
        {
            if (!string.IsNullOrWhiteSpace(firstName))
            {
                _targets.KeyValuePairs["FirstName"] = firstName;
            }

            return this;
        }

        /// <summary>
        /// Returns the builder's own instance and does not reset it, so later With calls keep
        /// changing the same targets.
        /// </summary>
        public PatientMatchTargets Build() => _targets;
    }
}
