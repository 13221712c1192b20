/*
 * Applies a primary identification update to a Person: driver license details and images, name,
 * birth date, gender, address and patient photo. ApplyChanges first creates attachments for any
 * supplied images. It then updates demographics, then the first address along with an address
 * history record. Last, it links the license front image and patient photo attachments to the
 * person, searching the list built in the first step. Field updates go through
 * IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue, so a blank incoming value never clears a
 * stored one, and any exception makes ApplyChanges return false.
 */
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Services.Attachments;
using cyviRix.FrameworkBO.Services.Attachments.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments.Models;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public class IcMessageUpdatePrimaryIdentification : IIcMessageUpdate<IcPrimaryIdentificationInfoDto>
    {
        /// <summary>
        /// Attachments are later found by the names without extension, FrontImageFileNameOnly and
        /// PatientPhotoFileNameOnly, not by these full file names.
        /// </summary>
        public const string FrontImageFileName = "DriverLicenseFront.jpg;";
        public const string FrontImageFileNameOnly = "DriverLicenseFront";

        public const string BackImageFileName = "DriverLicenseBack.jpg";

        public const string PatientPhotoFileName = "PatientPhoto.jpg";
        public const string PatientPhotoFileNameOnly = "PatientPhoto";

        public const string AttachmentGroupName = "Driver License";
        /// <summary>
        /// Written into the Notes of each address history record this class creates.
        /// </summary>
        public const string AddressHistoryNote = "Premium Portal Driver License Update";

        private readonly IAttachmentCreationService _attachmentCreationService;

        public IcMessageUpdatePrimaryIdentification(IAttachmentCreationService attachmentCreationService)
        {
            _attachmentCreationService = attachmentCreationService;
        }

        public bool ApplyChanges(ObjectContext objectContext, Person localPerson, IcPrimaryIdentificationInfoDto updateDto)
        {
            try
            {
                // A missing person or DTO counts as failure before anything is created; later
                // exceptions also return false, including SingleOrDefault finding duplicate file
                // names.
                if (localPerson == null || updateDto == null) { return false; }

                IList<Attachment> attachments = CreateDriverLicenseAttachments(objectContext, localPerson, updateDto);

                /* Order may be important in these calls */
                ApplyDemographicsChanges(objectContext, localPerson, updateDto);
                ApplyAddressChanges(objectContext, localPerson, updateDto);
                // Both of these steps match against the list created above; when no images were
                // sent that list is empty and they change nothing.
                ApplyDriverLicenseChanges(localPerson, updateDto, attachments);
                ApplyPatientPhoto(localPerson, attachments);

                return true;
            }
            catch
            {
                return false;
            }
        }

        #region Private Functions
        private IList<Attachment> CreateDriverLicenseAttachments(ObjectContext objectContext, Person localPerson, IcPrimaryIdentificationInfoDto updateDto)
        {
            if (updateDto == null)
            {
                return new List<Attachment>();
            }

            var attachmentGroupCreationData = AttachmentGroupCreationData.CreateAttachmentGroupCreationData(
                attachmentTypeUid: SystemGuid.AttachmentTypePatientIndication,
                attachmentGroupName: AttachmentGroupName,
                refUid: localPerson.PersonUid,
                patientUid: null,
                encounterUid: null,
                notes: null,
                isOthersGroup: true
            );

            // Up to three attachments go into one Driver License group under the person: front,
            // back and patient photo, each only when its byte array is non-empty.
            if (updateDto.PrimaryIdentificationFrontImage != null && updateDto.PrimaryIdentificationFrontImage.Length > 0)
            {
                var attachmentCreationData = AttachmentCreationData.CreateAttachmentCreationData(
                    attachmentTypeUid: SystemGuid.AttachmentTypePatientIndication,
                    fileExtension: ImageFormatToFileExtension.FromMineType(updateDto.PrimaryIdentificationFrontImageContentType),
                    filename: FrontImageFileName,
                    imageBytes: updateDto.PrimaryIdentificationFrontImage
                );

                attachmentGroupCreationData.AttachmentsToCreateList.Add(attachmentCreationData);
            }

            if (updateDto.PrimaryIdentificationBackImage != null && updateDto.PrimaryIdentificationBackImage.Length > 0)
            {
                var attachmentCreationData = AttachmentCreationData.CreateAttachmentCreationData(
                    attachmentTypeUid: SystemGuid.AttachmentTypePatientIndication,
                    fileExtension: ImageFormatToFileExtension.FromMineType(updateDto.PrimaryIdentificationBackImageContentType),
                    filename: BackImageFileName,
                    imageBytes: updateDto.PrimaryIdentificationBackImage
                );

                attachmentGroupCreationData.AttachmentsToCreateList.Add(attachmentCreationData);
            }

            if (updateDto.PatientPhotoImage != null && updateDto.PatientPhotoImage.Length > 0)
            {
                var attachmentCreationData = AttachmentCreationData.CreateAttachmentCreationData(
                    attachmentTypeUid: SystemGuid.AttachmentTypePatientIndication,
                    fileExtension: ImageFormatToFileExtension.FromMineType(updateDto.PatientPhotoImageContentType),
                    filename: PatientPhotoFileName,
                    imageBytes: updateDto.PatientPhotoImage
                );

                attachmentGroupCreationData.AttachmentsToCreateList.Add(attachmentCreationData);
            }

            // No images means no call to the attachment service and an empty list, which makes the
            // later license and photo steps exit early.
            if (!attachmentGroupCreationData.AttachmentsToCreateList.Any())
            {
                return new List<Attachment>();
            }

            IList<Attachment> attachments = _attachmentCreationService.CreateAttachments(objectContext, attachmentGroupCreationData);
            return attachments;
        }

        private void ApplyDemographicsChanges(ObjectContext objectContext, Person localPerson, IcPrimaryIdentificationInfoDto updateDto)
        {
            if (updateDto == null) { return; }

            // Each name is replaced only when the incoming value is non-blank and differs from the
            // stored one after trimming; for example, stored "Ann " with incoming "Ann" stays
            // unchanged.
            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.FirstName, updateDto.FirstName))
            {
                localPerson.FirstName = updateDto.FirstName;
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.MiddleName, updateDto.MiddleName))
            {
                localPerson.MiddleName = updateDto.MiddleName;
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.LastName, updateDto.LastName))
            {
                localPerson.LastName = updateDto.LastName;
            }

            if (updateDto.DateOfBirth.HasValue)
            {
                var newBirthDate = updateDto.DateOfBirth.Value;
                // Comparing short date strings ignores the time of day, so an incoming value at
                // noon on the stored birth date causes no write.
                if (localPerson.Birthdate.ToShortDateString() != newBirthDate.ToShortDateString())
                {
                    localPerson.Birthdate = (NeoDate)newBirthDate;
                }
            }

            // Gender is handled last and only touches GenderUid when a matching list entry is
            // found.
            ApplyGenderUpdateIfChanged(objectContext, localPerson, updateDto);
        }

        private void ApplyAddressChanges(ObjectContext objectContext, Person localPerson, IcPrimaryIdentificationInfoDto updateDto)
        {
            if (updateDto == null) { return; }

            // A person without an address record has no address fields to update.
            if (localPerson.Address1 == null) { return; }

            // Tracks whether any of the five fields changed, so at most one history record is
            // added per call however many fields differ.
            bool wasAnyChangeMade = false;

            // Address1 is present here, so the assignments below can read it directly.
            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.Address1, updateDto.AddressLine1))
            {
                wasAnyChangeMade = true;
                localPerson.Address1.Address1 = updateDto.AddressLine1;
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.Address2, updateDto.AddressLine2))
            {
                wasAnyChangeMade = true;
                localPerson.Address1.Address2 = updateDto.AddressLine2;
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.City, updateDto.City))
            {
                wasAnyChangeMade = true;
                localPerson.Address1.City = updateDto.City;
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.State, updateDto.State))
            {
                wasAnyChangeMade = true;
                localPerson.Address1.State = updateDto.State;
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.Zip, updateDto.ZipCode))
            {
                wasAnyChangeMade = true;
                localPerson.Address1.Zip = updateDto.ZipCode;
            }

            // If every incoming address field was blank or matched the stored one, no history
            // record is created.
            if (!wasAnyChangeMade) { return; }

            CreateNewAddressHistory(objectContext, localPerson);
        }

        /// <summary>
        /// Called only after all address fields are assigned, so the person handed to
        /// NewAddressHistory already carries the new values.
        /// </summary>
        private static void CreateNewAddressHistory(ObjectContext objectContext, Person localPerson)
        {
            AddressHistory addressHistory = new AddressHistoryFactory(objectContext).CreateObject();
            addressHistory.NewAddressHistory(localPerson);

            addressHistory.Notes = AddressHistoryNote;
        }

        private void ApplyDriverLicenseChanges(Person localPerson, IcPrimaryIdentificationInfoDto updateDto, IList<Attachment> attachments)
        {
            if (updateDto == null) { return; }

            // License number and state are updated only when a front image attachment exists; a
            // back image alone leaves them untouched.
            if (!attachments.Any()) { return; }

            // Matching uses the name without extension; SingleOrDefault throws if two attachments
            // share it, which ApplyChanges turns into false.
            Attachment attachmentId = attachments.SingleOrDefault(a => a.FileName == FrontImageFileNameOnly);
            if (attachmentId == null) { return; }

            // The attachment link is set every time a front image was sent, even when the number
            // and state below are unchanged.
            localPerson.DriverLicenseAttachmentUid = attachmentId.AttachmentUid;

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.DriverLicenseNumber, updateDto.PrimaryIdentificationNumber))
            {
                localPerson.DriverLicenseNumber = updateDto.PrimaryIdentificationNumber;
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.DriverLicenseState, updateDto.State))
            {
                localPerson.DriverLicenseState = updateDto.State;
            }
        }

        private void ApplyPatientPhoto(Person localPerson, IList<Attachment> attachments)
        {
            // Unlike the license step there is no null-DTO or empty-list check; SingleOrDefault on
            // an empty list yields null and the method returns.
            Attachment attachmentId = attachments.SingleOrDefault(a => a.FileName == PatientPhotoFileNameOnly);
            if (attachmentId == null) { return; }

            localPerson.PhotoAttachmentUid = attachmentId.AttachmentUid;
        }

        /// <summary>
        /// Updates the gender of the Person if the incoming gender is different than their current gender.
        /// <para/>We don't want to constantly be messing with their gender list entries.
        /// <para/>We don't want to delete their current gender list entry. It won't break FK constraints,
        /// but it will artificially decrease the count of that gender list.
        /// </summary>
        private void ApplyGenderUpdateIfChanged(ObjectContext objectContext, Person localPerson, IcPrimaryIdentificationInfoDto updateDto)
        {
            // A blank gender leaves the person's gender as it is; GetNewGender performs the same
            // check again.
            if (string.IsNullOrEmpty(updateDto.Gender)) { return; }

            // GetNewGender looks up the gender list by the first character of the incoming text
            // against ANSICode, so "Female" is looked up as "F"; the lookup uses the person's own
            // context rather than the objectContext argument.
            var gender = IcMessagePrimaryIdentificationUtil.GetNewGender(localPerson.Context, updateDto);
            if (gender == null) { return; }

            // Writing only on a different UID leaves the person untouched when the gender is
            // already the same.
            if (localPerson.GenderUid != gender.GenderUid)
            {
                localPerson.GenderUid = gender.GenderUid;
            }
        }
        #endregion
    }
}
