/*
 * Holds patient demographics and a list of identifiers tagged by issuer kind. AddIdentifier
 * appends, GetIdentifier returns the first id of a given kind, and AddPatientId sorts an incoming
 * extension and root pair into those kinds while skipping duplicates. Identifiers is null after
 * the parameterless constructor, so each method creates or checks the list first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DirectMail
{
    [System.Serializable]
    public class PatientInformation
    {
        /// <summary>
        /// Root value that marks an identifier as a Social Security number; UnstructuredFileWrapper
        /// writes it and AddPatientId compares against it.
        /// </summary>
        public const string SsnOid = "2.16.840.1.113883.4.1";

        /// <summary>
        /// Leaves Identifiers null, unlike the name constructor.
        /// </summary>
        public PatientInformation()
        {
        }

        public PatientInformation(string firstName, string middleName, string lastName)
        {
            FirstName = firstName;
            MiddleName = middleName;
            LastName = lastName;

            Identifiers = new List<IdentificationData>();
        }

        /// <summary>
        /// Computed from the name parts and excluded from XML serialization, so it is neither
        /// written nor read back.
        /// </summary>
        [XmlIgnore]
        public string FullName
        {
            get { return FieldUtilities.FullName(null, FirstName, MiddleName, LastName, Suffix); }
        }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Suffix { get; set; }

        public string DateOfBirth { get; set; }

        public string Gender { get; set; }

        public string ZipCode { get; set; }

        public List<IdentificationData> Identifiers { get; set; }

        public enum IdentificationIssuers
        {
            /// <summary>
            /// Unknown is 0, so Ssn, Mrn and ExternalId take 1, 2 and 3.
            /// </summary>
            Unknown = 0,
            Ssn,
            Mrn,
            ExternalId
        }

        [System.Serializable]
        public class IdentificationData
        {
            public string Id { get; set; }

            public string Issuer { get; set; }

            public IdentificationIssuers IdIssuer { get; set; }
        }

        /// <summary>
        /// Appends without checking for duplicates; AddPatientId makes that check itself.
        /// </summary>
        public void AddIdentifier(string id, string issuer, IdentificationIssuers idIssuer)
        {
            if (Identifiers == null)
            {
                Identifiers = new List<IdentificationData>();
            }

            var identificationData = new IdentificationData
            {
                Id = id,
                Issuer = issuer,
                IdIssuer = idIssuer
            };

            Identifiers.Add(identificationData);
        }

        /// <summary>
        /// Returns the Id of the first entry with that issuer kind, in insertion order, or null
        /// when the list is null or has no match.
        /// </summary>
        public string GetIdentifier(IdentificationIssuers idIssuer)
        {
            if (Identifiers == null)
            {
                return null;
            }

           return  Identifiers.Where(identificationData => identificationData.IdIssuer == idIssuer)
                .Select(identificationData => identificationData.Id).FirstOrDefault();
        }

        /// <summary>
        /// Ignores a null or empty extension. A root equal to SsnOid records one Ssn entry; any
        /// other root, empty included, records the value twice, as Mrn and as ExternalId, each only
        /// if that exact Id and kind are not already present. For example, extension "A1" with an
        /// empty root adds (A1, Mrn) and (A1, ExternalId), and repeating the call adds nothing.
        /// </summary>
        public static void AddPatientId(PatientInformation patientInformation, string extension, string root)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return;
            }

            if (patientInformation.Identifiers == null)
            {
                patientInformation.Identifiers = new List<IdentificationData>();
            }

            if (root == SsnOid)
            {
                if (!patientInformation.Identifiers.Any(x => x.Id.Equals(extension) && x.IdIssuer == IdentificationIssuers.Ssn))
                {
                      patientInformation.AddIdentifier(extension, SsnOid, IdentificationIssuers.Ssn);
                }
            }
            else
            {
                if (!patientInformation.Identifiers.Any(x => x.Id.Equals(extension) && x.IdIssuer == IdentificationIssuers.Mrn))
                {
                    patientInformation.AddIdentifier(extension, root, IdentificationIssuers.Mrn);
                }
                if (!patientInformation.Identifiers.Any(x => x.Id.Equals(extension) && x.IdIssuer == IdentificationIssuers.ExternalId))
                {
                    patientInformation.AddIdentifier(extension, root, IdentificationIssuers.ExternalId);
                }
            }
        }
    }
}
