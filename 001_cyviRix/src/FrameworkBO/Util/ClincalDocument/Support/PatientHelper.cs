/*
 * Builds the CDA patient role from patient data. Identifiers, addresses, telecoms and names go to
 * the injected helpers, and the coded values are mapped here. Each coded value becomes a CE
 * holding code, display name and code system, or is left out when unset. The language carries only
 * its code.
 */
using System.Linq;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using Surescripts.CdaR2;

namespace FrameworkBO.Util.ClincalDocument.Support
{
    /// <summary>
    /// The CDA record target's patient role from patient data: id, addresses, telecoms, names, gender, birth
    /// time, marital status, race, ethnic group and language.
    /// </summary>
    public class PatientHelper
    {
        private readonly IdentifierHelper identifier;
        private readonly DateTimeUtil dateTime;
        private readonly AddressHelper address;
        private readonly TelecomHelper telecom;
        private readonly NameHelper name;

        public PatientHelper(IdentifierHelper identifier, DateTimeUtil dateTime, AddressHelper address, TelecomHelper telecom, NameHelper name)
        {
            this.identifier = identifier;
            this.dateTime = dateTime;
            this.address = address;
            this.telecom = telecom;
            this.name = name;
        }

        /// <summary>Null without patient data.</summary>
        public POCD_MT000040PatientRole CreatePatientRole(PatientData patientData, OrganizationData organizationData)
        {
            if (patientData == null)
            {
                return null;
            }
            // The id array always has exactly one entry, built from patientData.Id. The address,
            // telecom and name sequences become arrays, which are empty when the lists are. A
            // language gives a single communication entry holding only its code.
            return new POCD_MT000040PatientRole
            {
                id = new[] { identifier.CreateIdentifier(patientData.Id) },
                addr = address.CreateAD(patientData.Address).ToArray(),
                telecom = telecom.CreateTelecom(patientData.PhoneNumbers, patientData.EmailAddresses).ToArray(),
                patient = new POCD_MT000040Patient
                {
                    name = name.CreateNames(patientData.Names).ToArray(),
                    administrativeGenderCode = CreateCE(patientData.GenderCode),
                    birthTime = new TS { value = dateTime.FormatDate(patientData.DOB) },
                    maritalStatusCode = CreateCE(patientData.MaritalStatus),
                    raceCode = CreateCE(patientData.Race),
                    ethnicGroupCode = CreateCE(patientData.EthnicGroup),
                    languageCommunication = patientData.LanguageCode == null ? null : new[] { new POCD_MT000040LanguageCommunication { languageCode = new CS { code = patientData.LanguageCode.Code } } }
                }
            };
        }

        /// <summary>
        /// A null code gives null, so its element is omitted. Otherwise code, display name, code
        /// system and code system name are copied.
        /// </summary>
        private static CE CreateCE(CodeDataType code)
        {
            return code == null ? null : new CE { code = code.Code, displayName = code.DisplayName, codeSystem = code.CodeSystem, codeSystemName = code.CodeSystemName };
        }
    }
}
