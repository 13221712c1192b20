/*
 * Chooses and prepares the recipient object for a document send from the setup data's recipient
 * type. Provider, third-party provider, service site and patient each map to their own recipient
 * class, all sharing the factory's interface locator. The new recipient's CreateRecipient runs
 * before the recipient is returned.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Recipients {
    using System;
    using Neo.Core;
    using Prm.BusinessObject;
    using Interfaces;
    using FrameworkBO.Interfaces.SendDocuments;
    using Models;

    public class SendDocumentRecipientFactory : ISendDocumentRecipientFactory {
        private readonly ISendDocumentInterfaceLocator sendDocumentInterfaceLocator;

        public SendDocumentRecipientFactory(ISendDocumentInterfaceLocator sendDocumentInterfaceLocator) {
            this.sendDocumentInterfaceLocator = sendDocumentInterfaceLocator;
        }

        /// <summary>
        /// EDDProspectivePatient and any unlisted type throw ArgumentException naming the type. The
        /// returned recipient has been through CreateRecipient, but callers still need to check
        /// IsCreated, since a lookup that finds nothing leaves it false without raising an error.
        /// </summary>
        public ISendDocumentRecipient CreateRecipient(ObjectContext objectContext, SendDocumentSetupData setupData) {
            ISendDocumentRecipient recipient = null;
            switch (setupData.RecipientType) {
                case RecordDisclosureAuditBase.RecipientTypes.Provider:
                    recipient = new SendDocumentProviderRecipient(sendDocumentInterfaceLocator);
                    break;
                case RecordDisclosureAuditBase.RecipientTypes.ThirdPartyProvider:
                    recipient = new SendDocumentMedicalServicesProviderRecipient(sendDocumentInterfaceLocator);
                    break;
                case RecordDisclosureAuditBase.RecipientTypes.APServiceSite:
                    recipient = new SendDocumentServiceSiteRecipient(sendDocumentInterfaceLocator);
                    break;
                case RecordDisclosureAuditBase.RecipientTypes.Patient:
                    recipient = new SendDocumentPatientRecipient(sendDocumentInterfaceLocator);
                    break;
                case RecordDisclosureAuditBase.RecipientTypes.EDDProspectivePatient:
                default:
                    throw new ArgumentException(string.Format("SendDocumentRecipientFactory invalid recipient type: {0}", setupData.RecipientType));
            }

            recipient.CreateRecipient(objectContext, setupData);
            return recipient;
        }
    }
}
