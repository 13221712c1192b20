/*
 * Resolves RecipientInformation for a recipient ID, either through a generic list-find table ID or
 * through one call per recipient kind.
 */
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments
{
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;

    public interface IRecipientInformationLookup
    {
        RecipientInformation GetInformation(ObjectContext objectContext, string listFindTableId, Guid recipientUid);

        RecipientInformation MedicalServicesProvider(ObjectContext objectContext, Guid recipientUid);

        RecipientInformation Patient(ObjectContext objectContext, Guid recipientUid);

        RecipientInformation Provider(ObjectContext objectContext, Guid recipientUid);

        /// <summary>
        /// Covers a recipient that may be either a provider or a medical services provider.
        /// </summary>
        RecipientInformation ProviderOrMedicalServicesProvider(ObjectContext objectContext, Guid recipientUid);

        RecipientInformation ServiceSite(ObjectContext objectContext, Guid recipientUid);
    }
}
