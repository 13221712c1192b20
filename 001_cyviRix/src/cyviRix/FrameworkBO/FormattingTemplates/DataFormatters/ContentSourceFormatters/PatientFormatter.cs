/*
 * Writes patient-related values into the formatter's XML output. It also builds the data those
 * values need. Person phones are reduced to a dictionary with one number per phone type, plus
 * guaranteed "main" and "all" entries. Lists of such dictionaries for contacts are then regrouped
 * by phone type and written as one element per type. Patient programs are sorted once and written
 * four times: active or all, each with and without dates. Web account user names are written as
 * three child elements under one wrapper element. Output goes through the base class's _writer,
 * _prefix and FormatElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Core;

namespace cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters
{
    public class PatientFormatter : ContentSourceFormatterBase
    {
        /// <summary>
        /// Placeholder written wherever a phone number is missing, and used as the fallback for the
        /// "main" and "all" entries.
        /// </summary>
        protected const string NO_PHONE_DESIGNATION = "(***)***-****";
        protected const string PHONE_TYPE_ALL = "all";
        protected const string PHONE_TYPE_MAIN = "main";
        /// <summary>
        /// Suffixes appended by FormatPatientProgramDataFieldName to build the four program element
        /// names, such as fieldName + "Active" + "WithEffExDates".
        /// </summary>
        public static readonly string WithDate = "WithEffExDates";
        public static readonly string Active = "Active";
        public static readonly string All = "All";
        public static readonly string BusinessObjectType = "BusinessObjectType";
        public static readonly string Layout = "Layout";
        public static readonly string Layout_CheckedBox = "CheckedBox";
        public static readonly string NegativeTest = "NegativeTest";
        public static readonly string True_Value = "True";
        public static readonly string False_Value = "False";

        public PatientFormatter(FormatterInfoDto formatterInfoDto) : base(formatterInfoDto) { }

        public class PhoneInfo
        {
            public string phoneType;
            public string phoneNumber;
        }

        public Dictionary<string, string> GetDistinctPhoneDictionary(Person person)
        {
           if (person == null)
           {
                return new Dictionary<string, string>();
           }
           // Always four slots; a null Phone still yields a PhoneInfo whose type and number are
           // null, which the list overload then skips.
           var phones = new List<Phone>
           {
            person.Phone1,
            person.Phone2,
            person.Phone3,
            person.Phone4
           };
           var phoneInfoList = phones.Select(phone => new PhoneInfo
           {
               phoneType = phone?.PhoneType,
               phoneNumber = phone?.PhoneNumber
           }).ToList();
            return GetDistinctPhoneDictionary(phoneInfoList);
        }

        /// <summary>
        /// Keeps the first entry seen for each phone type and skips entries lacking a number or a
        /// type. It then adds "main" and "all" only if no phone already used those type names.
        /// </summary>
        public Dictionary<string, string> GetDistinctPhoneDictionary(List<PhoneInfo> phones)
        {
            Dictionary<string, string> phoneDict = new Dictionary<string, string>();
            if(phones == null || !phones.Any())
            {
                return phoneDict;
            }

            string firstValidPhone = null;

            phones.ForEach(phone =>
            {
                // Later phones of an already present type are ignored, so the first one in list
                // order wins.
                if (string.IsNullOrEmpty(phone.phoneNumber) || string.IsNullOrEmpty(phone.phoneType) || phoneDict.ContainsKey(phone.phoneType))
                {
                    return;
                }
                if(string.IsNullOrEmpty(firstValidPhone))
                {
                    firstValidPhone = phone.phoneNumber;
                }
                phoneDict.Add(phone.phoneType, phone.phoneNumber);
            });

            if (!phoneDict.ContainsKey(PHONE_TYPE_MAIN))
            {
                // The "main" fallback looks only at the first list entry, not the first valid one.
                // Example: [(no type, "111"), ("Cell", "222")] gives Cell=222, main=placeholder,
                // all=222.
                var phone = phones[0]?.phoneNumber is { Length: > 0 } && phones[0]?.phoneType is { Length: > 0 }? phones[0].phoneNumber: NO_PHONE_DESIGNATION;
                phoneDict.Add(PHONE_TYPE_MAIN, phone);
            }

            if (!phoneDict.ContainsKey(PHONE_TYPE_ALL))
            {
                // "all" holds the first phone that passed the filter above, or the placeholder if
                // none did.
                phoneDict.Add(PHONE_TYPE_ALL, !string.IsNullOrEmpty(firstValidPhone) ? firstValidPhone : NO_PHONE_DESIGNATION);
            }

            return phoneDict;
        }

        /// <summary>
        /// fieldName is only checked for emptiness; element names come from the phone type. An
        /// example is "ContactsHomePhone" with the numbers joined by ", " in contact order.
        /// </summary>
        public void FormatContactsPhones(string fieldName,  List<Dictionary<string, string>> contactsPhones)
        {
            if (string.IsNullOrEmpty(fieldName) || contactsPhones == null || !contactsPhones.Any())
            {
                return;
            }
            Dictionary<string, List<string>> groupedContactsPhones = GroupPhonesByPhoneTypes(contactsPhones);
            if(groupedContactsPhones == null || !groupedContactsPhones.Any())
            {
                return;
            }

            foreach (var keyValuePair in groupedContactsPhones)
            {
                FormatElement("Contacts" + MakeValidXMLName(keyValuePair.Key) + "Phone", String.Join(", ", keyValuePair.Value), false, true, true);
            }
        }

        /// <summary>
        /// Same grouping as FormatContactsPhones, but each element is named "ContactsPhonesMul" +
        /// type + "Phone" and its value comes from NewLineSeparatedList.
        /// </summary>
        public void FormatContactsPhonesMultiLine(string fieldName, List<Dictionary<string, string>> contactsPhones)
        {
            if (string.IsNullOrEmpty(fieldName) || contactsPhones == null || !contactsPhones.Any())
            {
                return;
            }
            Dictionary<string, List<string>> groupedContactsPhones = GroupPhonesByPhoneTypes(contactsPhones);
            if (groupedContactsPhones == null || !groupedContactsPhones.Any())
            {
                return;
            }

            foreach (var keyValuePair in groupedContactsPhones)
            {
                FormatElement("ContactsPhonesMul" + MakeValidXMLName(keyValuePair.Key) + "Phone", NewLineSeparatedList(keyValuePair.Value), false, true, true);
            }
        }

        /// <summary>
        /// Builds one list per phone type found in any contact, with one slot per contact in
        /// contact order, so positions line up across types. Example: [{Home:1}, {Cell:2}] gives
        /// Home=[1, placeholder] and Cell=[placeholder, 2]. Returns null for empty input.
        /// </summary>
        public Dictionary<string, List<string>> GroupPhonesByPhoneTypes(List<Dictionary<string, string>> contactsPhones)
        {
            if (contactsPhones == null || !contactsPhones.Any())
            {
                return null;
            }

            Dictionary<string, List<string>> groupedPhones = new Dictionary<string, List<string>>();

            List<string> distinctPhoneTypes = GetDistinctPhoneTypes(contactsPhones);

            distinctPhoneTypes.ForEach(phoneType =>
            {
                List<string> phones = new List<string>();

                contactsPhones.ForEach(contactPhone =>
                {
                    if (contactPhone.ContainsKey(phoneType))
                    {
                        if (contactPhone.TryGetValue(phoneType, out string valueFromDict)
                      && !string.IsNullOrEmpty(valueFromDict))
                        {
                            phones.Add(valueFromDict);
                        }
                        else
                        {
                            phones.Add(NO_PHONE_DESIGNATION);
                        }
                    }
                    else
                    {
                        phones.Add(NO_PHONE_DESIGNATION);
                    }
                });
                // A type whose every slot is the placeholder is left out of the result.
                if (phones.Where(x => x != NO_PHONE_DESIGNATION).Count() > 0)
                {
                    groupedPhones.Add(phoneType, phones);
                }
            });
            return groupedPhones;
        }

        public void FormatWebAccountUserName(string fieldName, string patientUserName, List<(string personName, string relationshipName, string responsiblePartyTypeName)> contactList, List<(string personName, string relationshipName, string responsiblePartyTypeName)> accountList) 
        {
            // Opens a wrapper element that must be closed by the WriteEndElement below; the three
            // children are named fieldName + Patient, Contact and ResponsibleParty.
            _writer.WriteStartElement(_prefix + fieldName);
            string patientUserNameFieldName = FormatWebAccountUserNameFieldName(fieldName, WebAccountUserNameDataType.Patient);
            string contactUserNameFieldName = FormatWebAccountUserNameFieldName(fieldName, WebAccountUserNameDataType.Contact);
            string responsiblePartyUserNameFieldName = FormatWebAccountUserNameFieldName(fieldName, WebAccountUserNameDataType.ResponsibleParty);
            FormatElement(patientUserNameFieldName, patientUserName, false, true, false);
            FormatElement(contactUserNameFieldName, FormatWebAccountUserNameRelationshipList(contactList), false, true, false);
            FormatElement(responsiblePartyUserNameFieldName, FormatWebAccountUserNameRelationshipList(accountList), false, true, false);
            _writer.WriteEndElement();
        }

        public enum WebAccountUserNameDataType
        {
            Patient,
            Contact,
            ResponsibleParty
        }

        public void FormatPatientCondition(string fieldName, List<string> patientConditionUids, List<string> patientConditionNames)
        {
            List<string> options = new List<string>();

            var formattedPatientConditionNames = string.Join(", ", patientConditionNames);
            var formattedPatientConditionUids = string.Join(", ", patientConditionUids);
            // The options list carries the key "SelectedGuid" followed by the comma-joined uids,
            // while the joined names become the element value.
            options.Add("SelectedGuid");
            options.Add(formattedPatientConditionUids);
            FormatElement(fieldName, formattedPatientConditionNames, options);
        }

        public void FormatPatientProgram(string fieldName, List<(string patientProgramName, NeoDate effectiveDate, NeoDate expirationDate)> relPatientProgramData)
        {
            // Sorts by effective date descending, then by the missing-effective-date flag, then by
            // expiration date ascending. The same order is used for both the active and the all
            // outputs.
            var relPatientProgramDataOrdered = relPatientProgramData.OrderByDescending(x => x.effectiveDate).ThenByDescending(x => !x.effectiveDate.HasValue).ThenBy(x => x.expirationDate).ToList();

            _writer.WriteStartElement(_prefix + fieldName);

            // Only programs that IsActive judges current as of today go into the two Active
            // elements.
            var activeRelationships = relPatientProgramDataOrdered.Where(x => IsActive(x.effectiveDate, x.expirationDate)).ToList();
            string activeWithoutDatesFormatted = FormatPatientProgramDataFieldName(fieldName, true, false);
            string activeWithDatesFormatted = FormatPatientProgramDataFieldName(fieldName, true, true);
            FormatElement(activeWithoutDatesFormatted, FormatPatientProgramStr(activeRelationships, false), false, true, true);
            FormatElement(activeWithDatesFormatted, FormatPatientProgramStr(activeRelationships, true), false, true, true);

            string allWithoutDatesFormatted = FormatPatientProgramDataFieldName(fieldName, false, false);
            string allWithDatesFormatted = FormatPatientProgramDataFieldName(fieldName, false, true);
            FormatElement(allWithoutDatesFormatted, FormatPatientProgramStr(relPatientProgramDataOrdered, false), false, true, true);
            FormatElement(allWithDatesFormatted, FormatPatientProgramStr(relPatientProgramDataOrdered, true), false, true, true);

            _writer.WriteEndElement();
        }

        protected string FormatPatientProgramStr(List<(string patientProgramName, NeoDate effectiveDate, NeoDate expirationDate)> relPatientProgramData, bool includeDates)
        {
            // Gives one line per program, joined with "\n". With dates, a line reads "Name,
            // Effective Date: d, Expiration Date: d", and each date part is omitted when that date
            // is null.
            var relatioshipsSummaryList = relPatientProgramData.Select(x => {
                List<string> relationship = new List<string> { x.patientProgramName };
                if (!includeDates)
                {
                    return string.Join(", ", relationship);
                }
                if(x.effectiveDate != null)
                {
                    relationship.Add("Effective Date: " + x.effectiveDate.ToShortDateString());
                }
                if (x.expirationDate != null)
                {
                    relationship.Add("Expiration Date: " + x.expirationDate.ToShortDateString());
                }
                return string.Join(", ", relationship);
            }).ToList();

            var relationshipSummary = string.Join("\n", relatioshipsSummaryList);

            return relationshipSummary;
        }

        protected string FormatPatientProgramDataFieldName(string fieldName, bool isActive, bool includeDates)
        {
            string formattedFieldName = fieldName;            
            formattedFieldName += (isActive ? PatientFormatter.Active : PatientFormatter.All);

            if (includeDates)
            {
                formattedFieldName += PatientFormatter.WithDate;
            }

            return formattedFieldName;
        }

        protected string FormatWebAccountUserNameFieldName(string fieldName, WebAccountUserNameDataType datatype)
        {
            string formattedFieldName = fieldName;

            switch (datatype)
            {
                case WebAccountUserNameDataType.Patient:
                    formattedFieldName += WebAccountUserNameDataType.Patient.ToString();
                    break;
                case WebAccountUserNameDataType.Contact:
                    formattedFieldName += WebAccountUserNameDataType.Contact.ToString();
                    break;
                case WebAccountUserNameDataType.ResponsibleParty:
                    formattedFieldName += WebAccountUserNameDataType.ResponsibleParty.ToString();
                    break;
            }
            return formattedFieldName;
        }

        protected string FormatWebAccountUserNameRelationshipList(List<(string personName, string relationshipName, string responsiblePartyTypeName)> relationshipList)
        {
            var relatioshipsSummaryList = new List<string> { };
            relationshipList.ForEach(x =>
            {
                relatioshipsSummaryList.Add(FormatWebAccountUserNameRelationship(x));
            });
            // Relationships without a person name come back as null and are dropped here, so they
            // leave no blank lines.
            var relationshipSummary = string.Join("\n", relatioshipsSummaryList.Where(x => !string.IsNullOrEmpty(x)));
            return relationshipSummary;
        }

        protected string FormatWebAccountUserNameRelationship((string personName, string relationshipName, string responsiblePartyTypeName) relationship)
        {
            if (string.IsNullOrEmpty(relationship.personName))
            {
                return null;
            }
            if (!string.IsNullOrEmpty(relationship.responsiblePartyTypeName))
            {
                // Produces "Name (Relationship, PartyType)" when a responsible party type is
                // present, and "Name (Relationship)" otherwise.
                return relationship.personName + " (" + relationship.relationshipName + ", " + relationship.responsiblePartyTypeName + ")";
            }
            return relationship.personName + " (" + relationship.relationshipName + ")";
        }

        protected bool IsActive(NeoDate effectiveDate, NeoDate expirationDate)
        {
            // A program expiring today still counts as active; one whose effective date is
            // tomorrow does not. With both dates null it is always active.
            var today = NeoDate.Today;
            if (effectiveDate == null && expirationDate == null)
            {
                return true;
            }
            if (expirationDate != null && expirationDate < today)
            {
                return false;
            }
            if (effectiveDate == null || effectiveDate <= today)
            {
                return true;
            }
            return false;
        }

        protected List<string> GetDistinctPhoneTypes(List<Dictionary<string, string>> contactsPhones)
        {
            if(contactsPhones == null || !contactsPhones.Any())
            {
                return new List<string>();
            }

            List<string> distinctPhoneTypes = new List<string>();

            // Gathers the keys from every contact's dictionary; Distinct then leaves each type
            // once.
            contactsPhones.ForEach(phoneDict => distinctPhoneTypes.AddRange(phoneDict.Keys));

            distinctPhoneTypes = distinctPhoneTypes.Distinct().ToList();

            return distinctPhoneTypes;
        }
    }
}
