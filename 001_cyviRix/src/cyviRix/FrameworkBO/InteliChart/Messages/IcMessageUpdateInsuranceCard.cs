/*
 * Saves the front and back images of an insurance card as attachments grouped under a person.
 * ApplyChanges wraps the work in a catch-all. The private builder assembles a group description
 * with one entry per non-empty image, then hands it to the attachment creation service in a single
 * call. The created attachments are not used further here, so callers only learn whether creation
 * threw.
 */
using Neo.Core;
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
    public class IcMessageUpdateInsuranceCard : IIcMessageUpdate<IcInsuranceCardInfoDto>
    {
        /// <summary>
        /// Both image attachments are filed under this one group name.
        /// </summary>
        private const string AttachmentGroupName = "Insurance Card";

        private const string FrontImageFilename = @"InsuranceCardFront.jpeg";
        private const string BackImageFilename = @"InsuranceCardBack.jpeg";

        /// <summary>
        /// Supplied through the constructor; it performs the actual attachment creation from the
        /// assembled group data.
        /// </summary>
        private readonly IAttachmentCreationService _attachmentCreationService;

        public IcMessageUpdateInsuranceCard(IAttachmentCreationService attachmentCreationService)
        {
            _attachmentCreationService = attachmentCreationService;
        }

        public bool ApplyChanges(ObjectContext objectContext, Person localPerson, IcInsuranceCardInfoDto updateDto)
        {
            // Any exception becomes false; true is also returned when nothing was created, such as
            // a null DTO or no images.
            try
            {
                IList<Attachment> attachments = CreateInsuranceCardAttachments(objectContext, localPerson, updateDto);

                return true;
            }
            catch
            {
                return false;
            }

        }

        #region Private Functions
        private IList<Attachment> CreateInsuranceCardAttachments(ObjectContext objectContext, Person localPerson, IcInsuranceCardInfoDto updateDto)
        {
            if (updateDto == null)
            {
                return new List<Attachment>();
            }

            // The group hangs off the person through refUid, with no patient or encounter link,
            // and is flagged as an others group.
            var attachmentGroupCreationData = AttachmentGroupCreationData.CreateAttachmentGroupCreationData(
                attachmentTypeUid: SystemGuid.AttachmentTypePatientIndication,
                attachmentGroupName: AttachmentGroupName,
                refUid: localPerson.PersonUid,
                patientUid: null,
                encounterUid: null,
                notes: null,
                isOthersGroup: true
            );

            // A null or zero-length array is skipped, so sending only a back image yields a
            // one-entry group; the file extension comes from the content type sent with the image.
            if (updateDto.InsuranceCardFrontImage != null && updateDto.InsuranceCardFrontImage.Length > 0)
            {
                var attachmentCreationData = AttachmentCreationData.CreateAttachmentCreationData(
                    attachmentTypeUid: SystemGuid.AttachmentTypePatientIndication,
                    fileExtension: ImageFormatToFileExtension.FromMineType(updateDto.FrontImageContentType),
                    filename: FrontImageFilename,
                    imageBytes: updateDto.InsuranceCardFrontImage
                );

                attachmentGroupCreationData.AttachmentsToCreateList.Add(attachmentCreationData);
            }

            if (updateDto.InsuranceCardBackImage != null && updateDto.InsuranceCardBackImage.Length > 0)
            {
                var attachmentCreationData = AttachmentCreationData.CreateAttachmentCreationData(
                    attachmentTypeUid: SystemGuid.AttachmentTypePatientIndication,
                    fileExtension: ImageFormatToFileExtension.FromMineType(updateDto.BackImageContentType),
                    filename: BackImageFilename,
                    imageBytes: updateDto.InsuranceCardBackImage
                );

                attachmentGroupCreationData.AttachmentsToCreateList.Add(attachmentCreationData);
            }

            // With neither image present the service is not called and an empty list comes back.
            if (!attachmentGroupCreationData.AttachmentsToCreateList.Any())
            {
                return new List<Attachment>();
            }

            IList<Attachment> attachments = _attachmentCreationService.CreateAttachments(objectContext, attachmentGroupCreationData);
            return attachments;
        }
        #endregion
    }
}
