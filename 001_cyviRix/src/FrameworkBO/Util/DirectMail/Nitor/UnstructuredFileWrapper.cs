/*
 * Turns one Direct mail attachment into the bytes of an XML clinical document whose body carries
 * the attachment as base64. WrapAttachment drives the flow: CreateXmlString builds the document
 * from a patient lookup, the practice time zone offset and a code element, then the text is
 * written to a memory stream and copied out as a byte array. CreateCodeElement sets the
 * DocumentCodeDisplayName property that the title text reads afterwards, so those two steps share
 * state and must keep their order. When no patient is found, the patient fields stay blank and
 * gender is flagged unknown.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class UnstructuredFileWrapper
    {
        /// <summary>
        /// Set by CreateCodeElement and read when the title is built, so it holds the last display
        /// name chosen on this instance.
        /// </summary>
        protected string DocumentCodeDisplayName { get; set; }

        /// <summary>
        /// A fourteen-digit local timestamp, year down to seconds, used for effectiveTime before
        /// the offset is appended.
        /// </summary>
        private const string StandardDateFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Returns the UTF-8 bytes of the finished XML text, declaration included; the intermediate
        /// stream is read once, from its start.
        /// </summary>
        public byte[] WrapAttachment(ObjectContext objectContext, DirectMailMessage.AttachmentData attachmentData)
        {
            var documentXml = CreateXmlString(objectContext, attachmentData);
            Stream st = GenerateStreamFromString(documentXml);

            byte[] bytearray = StreamToByte(st);

            return bytearray;
        }

        /// <summary>
        /// Creates the elements first and attaches them to the root in one block near the end, so
        /// the child order of ClinicalDocument follows the append sequence, not the creation order.
        /// Namespace attributes are added once all children are in place.
        /// </summary>
        private string CreateXmlString(ObjectContext objectContext, DirectMailMessage.AttachmentData attachmentData)
        {
            var document = new XmlDocument();

            var root = document.CreateElement("ClinicalDocument");
            document.AppendChild(root);

            //realmCode
            var realmCodeElement = document.CreateElement("realmCode");
            realmCodeElement.SetAttribute("code", "US");

            //typeId
            var typeIdElement = document.CreateElement("typeId");
            typeIdElement.SetAttribute("root", "2.16.840.1.113883.1.3");
            typeIdElement.SetAttribute("extension", "POCD_HD000040");

            //templateId
            var templateIdElement = document.CreateElement("templateId");
            templateIdElement.SetAttribute("root", "2.16.840.1.113883.10.20.22.1.1");
            templateIdElement.SetAttribute("extension", "HL7/CCDA General Header");

            var templateIdElement2 = document.CreateElement("templateId");
            templateIdElement2.SetAttribute("root", "2.16.840.1.113883.10.20.22.1.10");
            templateIdElement2.SetAttribute("extension", "2014-06-09");

            //id
            var idElement = document.CreateElement("id");
            // A fresh GUID on each call, so wrapping the same attachment twice gives two different
            // document ids.
            idElement.SetAttribute("root", Guid.NewGuid().ToString());

            // Must run before the title line below, because it sets DocumentCodeDisplayName, which
            // the title text concatenates.
            var codeElement = CreateCodeElement(objectContext, attachmentData, document);
            var titleElement = document.CreateElement("title");
            titleElement.InnerText = "Unstructured Document " + DocumentCodeDisplayName;

            //effectiveTime
            var effectiveTime = DateTime.Now;
            // The timestamp comes from the server clock via DateTime.Now; the practice offset is
            // appended as text and does not shift the time.
            var timezoneOffset = GetTimezoneOffset(objectContext);
            var effectiveTimeElement = document.CreateElement("effectiveTime");
            effectiveTimeElement.SetAttribute("value", FormatDateWithTimezoneOffset(effectiveTime, timezoneOffset));

            //confidentialityCode
            var confidentialityCodeElement = document.CreateElement("confidentialityCode");
            confidentialityCodeElement.SetAttribute("code", "N");
            confidentialityCodeElement.SetAttribute("codeSystem", "2.16.840.1.113883.5.25");

            var languageCodeElement = document.CreateElement("languageCode");
            languageCodeElement.SetAttribute("code", "en-US");

            var recordTargetElement = document.CreateElement("recordTarget");
            var patientRoleElement = document.CreateElement("patientRole");
            var recordIdElement = document.CreateElement("id");
            var patientElement = document.CreateElement("patient");
            var nameElement = document.CreateElement("name");
            var givenElement = document.CreateElement("given");
            var familyElement = document.CreateElement("family");

            var birthTimeElement = document.CreateElement("birthTime");
            var administrativeGenderCodeElement = document.CreateElement("administrativeGenderCode");
            
            // Default for the no-patient paths, where it yields a nullFlavor element below; once a
            // person is found, DetermineGender replaces it.
            var gender = new Tuple<string, string>("UNK", "Unknown");

            // An empty PatientUid skips both lookups and leaves the name, id extension and birth
            // time blank.
            if (attachmentData.PatientUid != Guid.Empty)
            {
                var person = new PersonFactory(objectContext).FindObject(attachmentData.PatientUid);
                if (person != null)
                {
                    // Looked up separately from the person, so it may be null even when the person
                    // exists; the branches below allow for that.
                    var patient = new PatientFactory(objectContext).FindObject(attachmentData.PatientUid);
                    gender = DetermineGender(patient, gender);

                    givenElement.InnerText = person.FirstName;
                    familyElement.InnerText = person.LastName;
                    // Date only, as eight digits year-month-day; the time part of the birthdate is
                    // dropped.
                    birthTimeElement.SetAttribute("value", person.Birthdate.ToString("yyyyMMdd"));

                    // Identifiers are chosen by priority. An SSN goes under the SSN OID; failing
                    // that, the medical record number, then the external ID, each with an empty
                    // root; failing all, an empty extension goes under the SSN OID. For example, a
                    // patient with no SSN but with both MRN and ExternalID set gets the MRN.
                    if (!string.IsNullOrEmpty(person.SocialSecurityNumber))
                    {
                        recordIdElement.SetAttribute("extension", person.SocialSecurityNumber);
                        recordIdElement.SetAttribute("root", PatientInformation.SsnOid);
                    }
                    else if (patient != null)
                    {
                        if (!string.IsNullOrEmpty(patient.MedicalRecordNumber))
                        {
                            recordIdElement.SetAttribute("extension", patient.MedicalRecordNumber);
                            recordIdElement.SetAttribute("root", string.Empty);
                        }
                        else if (!string.IsNullOrEmpty(patient.ExternalID))
                        {
                            recordIdElement.SetAttribute("extension", patient.ExternalID);
                            recordIdElement.SetAttribute("root", string.Empty);
                        }
                        else
                        {
                            recordIdElement.SetAttribute("extension", string.Empty);
                            recordIdElement.SetAttribute("root", PatientInformation.SsnOid);
                        }
                    }
                    else
                    {
                        // The person exists but no patient record does, so there is no SSN and no
                        // fallback identifier to try.
                        recordIdElement.SetAttribute("extension", string.Empty);
                        recordIdElement.SetAttribute("root", PatientInformation.SsnOid);
                    }
                }
                else
                {
                    // PatientUid was set but matched no person, giving the same blank output as
                    // the empty-id case below.
                    givenElement.InnerText = "";
                    familyElement.InnerText = "";
                    recordIdElement.SetAttribute("extension", string.Empty);
                    recordIdElement.SetAttribute("root", PatientInformation.SsnOid);
                    birthTimeElement.SetAttribute("value", "");
                }
            }
            else
            {
                givenElement.InnerText = "";
                familyElement.InnerText = "";
                recordIdElement.SetAttribute("extension", string.Empty);
                recordIdElement.SetAttribute("root", PatientInformation.SsnOid);
                birthTimeElement.SetAttribute("value", "");
            }

            // Only the untouched default reaches this branch, since DetermineGender returns "U",
            // never "UNK". A found person therefore always gets a coded element: for example ("U",
            // "Unknown") becomes code U with displayName Unknown.
            if (gender.Item1.Equals("UNK"))
            {
                administrativeGenderCodeElement.SetAttribute("nullFlavor", "UNK");
            }
            else
            {
                administrativeGenderCodeElement.SetAttribute("codeSystem", "2.16.840.1.113883.5.1");
                administrativeGenderCodeElement.SetAttribute("codeSystemName", "AdministrativeGenderCode");
                administrativeGenderCodeElement.SetAttribute("code", gender.Item1);
                administrativeGenderCodeElement.SetAttribute("displayName", gender.Item2);
            }

            // Nesting is assembled bottom-up: name parts into name; name, birth time and gender
            // into patient; then the id and patient into patientRole.
            nameElement.AppendChild(givenElement);
            nameElement.AppendChild(familyElement);
            patientElement.AppendChild(nameElement);
            patientElement.AppendChild(birthTimeElement);
            patientElement.AppendChild(administrativeGenderCodeElement);
            patientRoleElement.AppendChild(recordIdElement);
            patientRoleElement.AppendChild(patientElement);
            recordTargetElement.AppendChild(patientRoleElement);

            var componentElement = CreateComponent(document, attachmentData);

            root.AppendChild(realmCodeElement);
            root.AppendChild(typeIdElement);
            root.AppendChild(templateIdElement);
            root.AppendChild(templateIdElement2);
            root.AppendChild(idElement);
            // When CreateCodeElement gives null, the title follows the id directly.
            if (codeElement != null)
            {
                root.AppendChild(codeElement);
            }
            root.AppendChild(titleElement);
            root.AppendChild(effectiveTimeElement);
            root.AppendChild(confidentialityCodeElement);
            root.AppendChild(languageCodeElement);
            root.AppendChild(recordTargetElement);
            root.AppendChild(componentElement);

            SetRootAttributes(document, root);

            return GetFinalXml(document);
        }

        /// <summary>
        /// Maps the person's gender name by exact, case-sensitive match: "Male" to M, "Female" to
        /// F, "Undifferentiated" to UN. Any other name, or a missing patient or person, gives U
        /// with display Unknown.
        /// </summary>
        private Tuple<string, string> DetermineGender(Patient patient, Tuple<string, string> gender)
        {
            // Determine patient's gender and set gender accordingly.
            // HITSP required attribute. If we cannot determine from the data, mark as unknown.
            if (patient != null && patient.Person != null)
            {
                if (patient.Person.Gender.Name.Equals("Male"))
                {
                    var maleGender = new Tuple<string, string>("M", "Male");

                    return maleGender;
                }
                if (patient.Person.Gender.Name.Equals("Female"))
                {
                    var femaleGender = new Tuple<string, string>("F", "Female");

                    return femaleGender;
                }
                if (patient.Person.Gender.Name.Equals("Undifferentiated"))
                {
                    var undifferentiatedGender = new Tuple<string, string>("UN", "Undifferentiated");

                    return undifferentiatedGender;
                }

                return new Tuple<string, string>("U", "Unknown");
            }
            return new Tuple<string, string>("U", "Unknown");
        }


        /// <summary>
        /// Stores the fixed display name on the instance, where the title text picks it up, and
        /// returns a code element carrying that name.
        /// </summary>
        private XmlElement CreateCodeElement(ObjectContext objectContext, DirectMailMessage.AttachmentData attachmentData, XmlDocument document)
        {
            DocumentCodeDisplayName = "Document Summary";

            return CodeElement(document, DocumentCodeDisplayName);
        }

        /// <summary>
        /// Looks up the attachment type by AttachmentTypeUid and returns its name, or an empty
        /// string when the type is missing or unnamed.
        /// </summary>
        private string GetAttachmentTypeIfAvailable(ObjectContext objectContext, DirectMailMessage.AttachmentData attachmentData)
        {
            var factory = new ListAttachmentTypeFactory(objectContext);
            var attachmentTypeObject = factory.FindObject(attachmentData.AttachmentTypeUid);
            if (attachmentTypeObject != null && !string.IsNullOrEmpty(attachmentTypeObject.Name))
            {
                return attachmentTypeObject.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the code element with a fixed code and code system; only the display name varies.
        /// </summary>
        private XmlElement CodeElement(XmlDocument document, string displayName)
        {
            var codeElement = document.CreateElement("code");
            codeElement.SetAttribute("code", "55112-7");
            codeElement.SetAttribute("codeSystem", "2.16.840.1.113883.6.1");
            codeElement.SetAttribute("codeSystemName", "LONIC");
            codeElement.SetAttribute("displayName", displayName);
            return codeElement;
        }

        /// <summary>
        /// OuterXml has no XML declaration because none was added to the document, so one is
        /// prepended by hand, without an encoding attribute.
        /// </summary>
        private string GetFinalXml(XmlDocument document)
        {
            return "<?xml version=\"1.0\"?>" + document.OuterXml;
        }

        /// <summary>
        /// Adds the default and prefixed namespace declarations as plain attributes after the tree
        /// is built. xsi:schemaLocation is created as a namespaced attribute so that it carries the
        /// xsi prefix bound to the XMLSchema-instance URI.
        /// </summary>
        private void SetRootAttributes(XmlDocument document, XmlElement root)
        {
            root.SetAttribute("xmlns", "urn:hl7-org:v3");
            root.SetAttribute("xmlns:sdtc", "urn:hl7-org:sdtc");
            root.SetAttribute("xmlns:voc", "urn:hl7-org:v3/voc");
            root.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            var schemaLocation = document.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
            schemaLocation.Value = "urn:hl7-org:v3 CDA.xsd";
            root.SetAttributeNode(schemaLocation);
        }

        /// <summary>
        /// Produces component/nonXMLBody/text holding the raw attachment bytes as base64, with
        /// mediaType taken from the attachment's content type. Base64 grows the data by a third: 3
        /// bytes become 4 characters, so a 30 KB file becomes about 40 KB of text.
        /// </summary>
        private XmlElement CreateComponent(XmlDocument document, DirectMailMessage.AttachmentData attachmentData)
        {
            var componentElement = document.CreateElement("component");
            var nonXMLBodyElement = document.CreateElement("nonXMLBody");
            var textElement = document.CreateElement("text");

            textElement.SetAttribute("mediaType", attachmentData.ContentType);
            textElement.SetAttribute("representation", "B64");

            // Convert.ToBase64String throws ArgumentNullException when Content is null.
            textElement.InnerText = Convert.ToBase64String(attachmentData.Content);

            nonXMLBodyElement.AppendChild(textElement);
            componentElement.AppendChild(nonXMLBodyElement);

            return componentElement;
        }

        /// <summary>
        /// Copies the stream in chunks of up to 16 KB until Read returns 0, then returns the
        /// collected bytes. For example, a 40 KB memory stream gives reads of 16, 16 and 8 KB, then
        /// 0.
        /// </summary>
        private byte[] StreamToByte(Stream input)
        {
            var buffer = new byte[16 * 1024]; // Fairly arbitrary size
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The writer uses UTF-8 without a byte order mark. Flush pushes the buffered text into the
        /// stream, and Position is reset so the next read starts at the first byte; without either
        /// step, StreamToByte would get missing or no data. The writer is left undisposed because
        /// disposing it would also close the stream.
        /// </summary>
        private Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Appends the offset as at least two digits: a positive value gets an explicit plus, a
        /// negative one keeps its minus, and zero gets no sign. Offsets 3, -5 and 0 give the
        /// suffixes +03, -05 and 00.
        /// </summary>
        private static string FormatDateWithTimezoneOffset(DateTime dateTime, int timeZoneOffset)
        {
            var originalDateFormat = dateTime.ToString(StandardDateFormat);
            if (timeZoneOffset > 0)
            {
                originalDateFormat += "+";
            }
            originalDateFormat += timeZoneOffset.ToString("00");
            return originalDateFormat;
        }

        /// <summary>
        /// Reads InTimeZoneAdj from the first practice settings record the factory returns and uses
        /// the value as is, with no unit conversion.
        /// </summary>
        private static int GetTimezoneOffset(ObjectContext objectContext)
        {
            var factory = new PracticeSettingsFactory(objectContext);
            var list = factory.FindAllObjects();
            var currentPractice = list[0];
            return currentPractice.InTimeZoneAdj;
        }
    }
}
