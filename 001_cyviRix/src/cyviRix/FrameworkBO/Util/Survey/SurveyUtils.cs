/*
 * Offers survey-import helpers bound to one ObjectContext, which is given at construction and
 * shared by every factory created here. They read fields from survey XML by block name, check date
 * and number text, and look up list records by their Name. They also create attachment and
 * survey-patient link objects in that context. None of these methods saves the context, so the
 * caller does that after the objects are built. RenameFile works only on the file system.
 */
using System;
using System.Xml;
using System.Data.SqlClient;
using System.IO;

using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.Survey
{
    public class SurveyUtils
    {
        /// <summary>
        /// Every factory below is built on this one context, so objects created by different calls
        /// belong to the same unit of work.
        /// </summary>
        Neo.Core.ObjectContext  objContext;

        public SurveyUtils(Neo.Core.ObjectContext objectContext)
        {
            objContext = objectContext;
        }

        public XmlNode GetNode(XmlDocument doc, string fieldID)
        {
            if (doc != null)
            {
                // local-name() matches a `block` element in any namespace, and the first match in
                // document order wins. For example, "Field_FormID" finds the element whose
                // blockName attribute is Field_FormID.
                return doc.SelectSingleNode("//*[local-name()='block' and ./@blockName='" + fieldID + "']");
            }
            // A null document yields null, and GetPatientID, GetFormID and GetPatient pass that on
            // as null.
            return null;
        }

        public string GetPatientID(XmlDocument doc)
        {
            // InnerText joins the text of all descendants of the matched block.
            XmlNode node = GetNode(doc, "Field_ExternalID");
            if (node != null)
                return node.InnerText;

            return null;
        }

        public string GetFormID(XmlDocument doc)
        {
            XmlNode node = GetNode(doc, "Field_FormID");
            if (node != null)
                return node.InnerText;

            return null;
        }

        /// <summary>
        /// Only dates inside the SQL Server datetime range count as valid. Null or unparsable text
        /// returns false. Parsing uses the current culture; the bounds are fixed dates.
        /// </summary>
        public bool IsValidDate(string DateAsString)
        {
            // The flag starts true and is cleared only by a parse failure or one of the two bound
            // checks.
            bool isValidDate = true;

            if (DateAsString != null)
            {
                try
                {
                    DateTime castDate = DateTime.Parse(DateAsString);
                    if (castDate < new DateTime(1753, 1, 1))
                        isValidDate = false;

                    if (castDate > new DateTime(9998, 12, 31))
                        isValidDate = false;
                }
                catch
                {
                    isValidDate = false;
                }

                return isValidDate;
            }

            return false;
        }

        /// <summary>
        /// Parsing uses the current culture. "12.5" gives true and "abc" gives false.
        /// Convert.ToDecimal turns a null string into 0, so null also returns true.
        /// </summary>
        public bool IsDecimal(string num)
        {
            try
            {
                decimal dValue = Convert.ToDecimal(num);

                return true;
            }
            catch
            {

            }

            return false;
        }

        public Patient GetPatient(XmlDocument doc, PatientFactory patientFactory)
        {
            Patient patient = null;

            int id;
            XmlNode node = GetNode(doc, "Field_ExternalID");
            if (node != null)
            {
                // The text must be non-empty and pass IsDecimal before int.Parse turns it into the
                // external ID.
                if (node.InnerText.Length > 0 && IsDecimal(node.InnerText))
                {
                    id = int.Parse(node.InnerText);

                    // When there is no node or the text fails the checks, the method returns null
                    // without querying.
                    patient = patientFactory.FindUnique("ExternalID", id);
                }
            }

            return patient;
        }

        public ListPharmacy GetPharmacy(string strKey)
        {
            // Unlike the other lookups, an empty key also returns null without a query.
            if (strKey != null && strKey.Length > 0)
            {
                ListPharmacyFactory listPharmacyFactory = new ListPharmacyFactory(objContext);

                // Gets the first pharmacy list record whose Name equals the key.
                ListPharmacy listPharmacy = listPharmacyFactory.FindFirst("Name = {0}", strKey);
                
                return listPharmacy;
            }

            return null;
        }

        public ListEthnicity GetEthicity(string strKey)
        {
            // Only null skips the lookup here; an empty string is still queried by Name.
            if (strKey != null)
            {
                ListEthnicityFactory listEthnicityFactory = new ListEthnicityFactory(objContext);

                ListEthnicity listEthnicity = listEthnicityFactory.FindFirst("Name = {0}", strKey);

                return listEthnicity;
            }

            return null;
        }

        public ListDominantHand GetDominantHand(string strKey)
        {
            if (strKey != null)
            {
                ListDominantHandFactory listGenderFactory = new ListDominantHandFactory(objContext);

                ListDominantHand listMaritalStatus = listGenderFactory.FindFirst("Name = {0}", strKey);

                return listMaritalStatus;
            }

            return null;
        }

        public ListMaritalStatus GetMaritalStatus(string strKey)
        {
            if (strKey != null)
            {
                ListMaritalStatusFactory maritalStatusFactory = new ListMaritalStatusFactory(objContext);

                ListMaritalStatus maritalStatus = maritalStatusFactory.FindFirst("Name = {0}", strKey);

                return maritalStatus;
            }

            return null;
        }

        public ListGender GetGender(string strKey)
        {
            if (strKey != null)
            {
                ListGenderFactory listGenderFactory = new ListGenderFactory(objContext);

                ListGender listMaritalStatus = listGenderFactory.FindFirst("Name = {0}", strKey);

                return listMaritalStatus;
            }

            return null;
        }

        public ListLanguage GetLanguage(string strKey)
        {
            if (strKey != null)
            {
                ListLanguageFactory listFactory = new ListLanguageFactory(objContext);

                ListLanguage listObject = listFactory.FindFirst("Name = {0}", strKey);

                return listObject;
            }

            return null;
        }

        public ListPhoneType GetPhoneType(string strKey)
        {
            if (strKey != null)
            {
                ListPhoneTypeFactory listFactory = new ListPhoneTypeFactory(objContext);

                ListPhoneType listObject = listFactory.FindFirst("Name = {0}", strKey);

                return listObject;
            }

            return null;
        }

        public ListRace GetRace(string strKey)
        {
            if (strKey != null)
            {
                ListRaceFactory listFactory = new ListRaceFactory(objContext);

                ListRace listObject = listFactory.FindFirst("Name = {0}", strKey);

                return listObject;
            }
            
            return null;
        }
        
        /// <summary>
        /// Reads the whole file into memory. A non-empty file first ensures an attachment type with
        /// the given name exists, then gets a new SurveyAttachment holding the bytes. The type
        /// object is not linked to the attachment; the attachment stores the type name as text in
        /// AttachmentGroupType. An empty file returns false and creates nothing.
        /// </summary>
        public bool AddSurveyAttachment(
            Guid relSurveyPatientUid,
            string filename, 
            string attachmentType,
            bool bWebSurvey)
        {
            // FileMode.Open makes the constructor throw when the file does not exist.
            FileStream fs = new FileStream(
                filename,
                FileMode.Open,
                FileAccess.Read);

            long sizeFile = fs.Length;
            byte[] data = new byte[sizeFile];
            fs.Read(data, 0, (int)sizeFile);
            fs.Close();
            
            if (data.Length > 0)
            {
                ListAttachmentTypeFactory attachmentTypeFactory = new ListAttachmentTypeFactory(objContext);
                ListAttachmentType type = attachmentTypeFactory.FindFirst("Name = {0}", attachmentType);
                if (type == null)
                {
                    // A missing type is added as a new list entry with UserDefined 0.
                    type = attachmentTypeFactory.CreateObject();

                    type.Name = attachmentType;
                    type.UserDefined = 0;
                }

                SurveyAttachmentFactory surveyAttachmentFactory = new SurveyAttachmentFactory(objContext);
                SurveyAttachment attachment = surveyAttachmentFactory.CreateObject();

                // For "scan.pdf", Name becomes "scan" and FileType becomes ".pdf".
                attachment.Name = Path.GetFileNameWithoutExtension(filename);
                attachment.FileType = Path.GetExtension(filename);
                attachment.FileSize = data.Length;
                attachment.FileContents = data;
                attachment.RelSurveyPatientUid = relSurveyPatientUid;
                attachment.AttachmentGroupType = attachmentType;
                attachment.WebSurvey = bWebSurvey;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the file and hands the bytes to AddPatientAttachmentFromBuffer, discarding the new
        /// attachment's uid.
        /// </summary>
        public bool AddPatientAttachment(Patient patient, string filename, string strAttachmentType)
        {
            FileStream fs = new FileStream(
                filename,
                FileMode.Open,
                FileAccess.Read);

            long sizeFile = fs.Length;
            byte[] buffer = new byte[sizeFile];
            fs.Read(buffer, 0, (int)sizeFile);
            fs.Close();

            Guid newAttachmentUid;

            return AddPatientAttachmentFromBuffer(patient, filename, strAttachmentType, buffer, out newAttachmentUid);
        }

        /// <summary>
        /// For a non-empty buffer, it finds or creates the attachment type, then creates a group
        /// linked to the patient's Person. Next it creates an attachment in that group, then
        /// attaches the raw bytes. The group has to exist before the attachment so that its uid can
        /// be copied. An empty buffer returns false with the out value left as Guid.Empty.
        /// </summary>
        public bool AddPatientAttachmentFromBuffer(Patient patient, string filename, string strAttachmentType, byte[] buffer, out Guid newAttachmentUid)
        {
            newAttachmentUid = Guid.Empty;

            if (buffer.Length > 0)
            {
                ListAttachmentTypeFactory attachmentTypeFactory = new ListAttachmentTypeFactory(objContext);
                ListAttachmentType attachmentType = attachmentTypeFactory.FindFirst("Name = {0}", strAttachmentType);
                if (attachmentType == null)
                {
                    attachmentType = attachmentTypeFactory.CreateObject();

                    attachmentType.Name = strAttachmentType;
                    attachmentType.UserDefined = 0;
                }

                AttachmentGroupFactory groupFactory = new AttachmentGroupFactory(objContext);
                // Each call makes a new group, so attaching the same file twice gives two groups.
                AttachmentGroup group = groupFactory.CreateObject();

                // Path.GetFileName keeps the extension, e.g. "C:\in\scan.pdf" gives "scan.pdf".
                group.Name = Path.GetFileName(filename);

                RelAttachmentGroupFactory attachmentGroupFactory = new RelAttachmentGroupFactory(objContext);
                RelAttachmentGroup attachmentGroup = attachmentGroupFactory.CreateObject();
                
                attachmentGroup.Person = patient.Person;
                attachmentGroup.AttachmentGroup = group;

                group.AttachmentTypeUid = attachmentType.AttachmentTypeUid;

                AttachmentFactory attachmentFactory = new AttachmentFactory(objContext);
                Attachment attachment = attachmentFactory.CreateObject();

                attachment.AttachmentGroup = group;
                attachment.AttachmentGroupUid = group.AttachmentGroupUid;

                attachment.AttachmentType = attachmentType;
                attachment.AttachmentTypeUid = attachmentType.AttachmentTypeUid;
                // Both the content type and the extension get the dotted extension, e.g. ".pdf".
                attachment.AttachmentContentType = Path.GetExtension(filename);
                attachment.FileName = Path.GetFileName(filename);
                attachment.FileExtension = Path.GetExtension(filename);
                attachment.DisplayOrder = (int)1;
                attachment.AttachmentContentSize = buffer.Length;

                // Read after the attachment exists, so the caller gets the uid that the raw
                // content is keyed by below.
                newAttachmentUid = attachment.AttachmentUid;

                // An existing raw record is reused. Otherwise a new one is created under the
                // attachment's own uid.
                RawAttachment rawAttachment = attachment.RawAttachment;
                if (rawAttachment == null)
                {
                    RawAttachmentFactory rawAttachmentFactory = new RawAttachmentFactory(objContext);

                    rawAttachment = rawAttachmentFactory.CreateObject(attachment.AttachmentUid);
                }

                rawAttachment.AttachmentContent = buffer;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Renames an existing file in place by appending its creation date, e.g. "a.xml" becomes
        /// "a_&lt;date&gt;.xml". When the source is missing, nothing happens and null is returned.
        /// </summary>
        public string RenameFile(string srcFilename)
        {
            string destFilename = null;

            if (File.Exists(srcFilename))
            {
                string justFilename = Path.GetFileNameWithoutExtension(srcFilename);
                // The short date format follows the current culture. Slashes are swapped for
                // hyphens so the date is not read as a path separator.
                string createDate = File.GetCreationTime(srcFilename).ToShortDateString();
                createDate = createDate.Replace('/', '-');
                destFilename = Path.GetDirectoryName(srcFilename) + "\\" + justFilename + "_" + createDate + Path.GetExtension(srcFilename);

                // Any file already at the target name is deleted first so that File.Move can
                // succeed.
                if (File.Exists(destFilename))
                    File.Delete(destFilename);
                
                File.Move(srcFilename, destFilename);
            }

            return destFilename;
        }

        /// <summary>
        /// Creates a link record under a new Guid that ties the patient to the survey. It is marked
        /// one-time and completed, with effective and expiration dates both set to today.
        /// </summary>
        public RelSurveyPatient CreateRelSurveyPatientEntry(Guid patientGuid, Guid surveyGuid)
        {
            RelSurveyPatientFactory factory = new RelSurveyPatientFactory(objContext);

            Guid uid = System.Guid.NewGuid();
            RelSurveyPatient record = factory.CreateObject(uid);
            record.PatientUid = patientGuid;
            record.SurveyUid = surveyGuid;
            record.EffectiveDate = System.DateTime.Today;
            // ExpirationDate takes a NeoDate, so today's date is cast to that type.
            record.ExpirationDate = (NeoDate)System.DateTime.Today;
            record.OneTime = true;
            record.Completed = true;

            return record;
        }
    }
}
