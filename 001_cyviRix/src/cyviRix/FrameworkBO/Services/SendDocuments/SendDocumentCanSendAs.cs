/*
 * Works out which Direct sender addresses the current user may send as, and picks a default
 * from-address for a provider. GetSendDocumentCanSendAsDataInstance builds
 * SendDocumentCanSendAsData in one pass. It gets the permitted uids from
 * DirectMessageSecurityUtil, loads the matching sender views, and keeps only those with a usable
 * integration partner. FromAddressForCurrentUser then reads only that built CanSendAs list, so the
 * data must come from the instance method first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage;
using cyviRix.Framework.Context;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentCanSendAs : ISendDocumentCanSendAs
    {
        private readonly ISendDocumentInterfaceLocator sendDocumentInterfaceLocator;

        public SendDocumentCanSendAs(ISendDocumentInterfaceLocator sendDocumentInterfaceLocator)
        {
            this.sendDocumentInterfaceLocator = sendDocumentInterfaceLocator;
        }

        public SendDocumentCanSendAsData GetSendDocumentCanSendAsDataInstance(ObjectContext objectContext, CurrentUserDto currentUserDto)
        {
            return OneTimeInit(objectContext, currentUserDto);
        }

        public ViewSenderDirectAddress FromAddressForCurrentUser(ObjectContext objectContext, Guid sendingProviderUid, SendDocumentCanSendAsData sendAsData)
        {
            // A data object that is not initialized yields null rather than an error.
            if (sendAsData.IsInitialized)
            {
                return DefaultFromAddressForUser(objectContext, sendingProviderUid, sendAsData);
            }
            return null;
        }

        /// <summary>
        /// IsInitialized is set even when Direct email is unavailable. In that case CanSendAs is
        /// not filled here and sending is not marked available.
        /// </summary>
        private SendDocumentCanSendAsData OneTimeInit(ObjectContext objectContext, CurrentUserDto currentUserDto)
        {
            var sendAsData = new SendDocumentCanSendAsData
            {
                IsInitialized = true
            };

            if (!sendDocumentInterfaceLocator.DirectEmailAvailable(objectContext))
            {
                return sendAsData;
            }

            BuildCanSendAsList(objectContext, sendAsData, currentUserDto);

            // Sending is marked available only if at least one address survived the filters.
            if (sendAsData.CanSendAs.Count > 0)
            {
                sendAsData.IsDirectMessageSendingAvailable = true;
            }

            return sendAsData;
        }

        private void BuildCanSendAsList(ObjectContext objectContext, SendDocumentCanSendAsData sendAsData, CurrentUserDto currentUserDto)
        {
            var uids = BuildListOfCanSendAsUidsFromSecurityObjects(objectContext, currentUserDto.UserUid);
            var vsdas = BuildViewSenderDirectAddressList(objectContext, uids);

            sendAsData.CanSendAs = new List<ViewSenderDirectAddress>();

            // Each candidate goes through OkToIncludeDirectAddress, which can load an integration
            // partner for each address.
            foreach (var vsda in vsdas.Where(vsda => OkToIncludeDirectAddress(objectContext, vsda)))
            {
                sendAsData.CanSendAs.Add(vsda);
            }
        }

        private IList<Guid> BuildListOfCanSendAsUidsFromSecurityObjects(ObjectContext objectContext, Guid userUid)
        {
            return DirectMessageSecurityUtil.CanSendAs(objectContext, userUid);
        }

        private IEntityObjectList<ViewSenderDirectAddress> BuildViewSenderDirectAddressList(ObjectContext objectContext, IList<Guid> uids)
        {
            return ViewSenderDirectAddress.FindViewSenderDirectAddressesByUid(objectContext, uids.ToList());
        }

        private bool OkToIncludeDirectAddress(ObjectContext objectContext, ViewSenderDirectAddress vsda)
        {
            if (vsda == null)
            {
                return false;
            }
            // Provider rows (IsProvider == 1) need an EMR license. Rows with any other IsProvider
            // value skip the license check.
            if (vsda.IsProvider == 1 && !IsEMrProvider(vsda))
            {
                return false;
            }
            var partner = GetDirectMailIntegrationPartner(objectContext, vsda.TransmissionConfigurationUid);
            // An address is dropped when its transmission configuration is empty, when no partner
            // is found, or when the partner is inactive.
            if (partner == null || partner.Inactive)
            {
                return false;
            }
            // When the partner requires a subdomain certificate, the subdomain must also be
            // active.
            if (partner.IsSubdomainCertificateRequired() && !partner.IsSubdomainActive())
            {
                return false;
            }
            return true;
        }

        private bool IsEMrProvider(ViewSenderDirectAddress vsda)
        {
            return DirectMessageSecurityUtil.IsEmrProvider((ProviderBase.ProviderLicenses)vsda.ProviderLicense);
        }

        private ViewSenderDirectAddress DefaultFromAddressForUser(ObjectContext objectContext, Guid providerUid, SendDocumentCanSendAsData sendAsData)
        {
            // An empty provider uid means there is no from-address.
            if (providerUid == Guid.Empty)
            {
                return null;
            }
            var addresses = new List<ViewSenderDirectAddress>();

            // The first default address for the provider wins. If none is default, the first match
            // in CanSendAs order is used. For example, matches A (not default) then B (default)
            // give B, while A alone gives A.
            foreach (var vsda in sendAsData.CanSendAs.Where(vsda => vsda != null && vsda.ProviderUid == providerUid))
            {
                if (vsda.IsDefault)
                {
                    return vsda;
                }
                addresses.Add(vsda);
            }
            if (addresses.Count > 0)
            {
                return addresses.First();
            }
            return null;
        }

        private XmlNodeList CanSendDirectMailSecurityObjects()
        {
            return null;
        }

        private DirectMessageIntegrationPartner GetDirectMailIntegrationPartner(ObjectContext objectContext, Guid transmissionConfigurationUid)
        {
            // An empty transmission configuration returns null without a repository lookup.
            if (transmissionConfigurationUid == Guid.Empty)
            {
                return null;
            }
            var partner = DirectMessageIntegrationPartnerRepository.GetDirectMessageIntegrationPartner(objectContext, transmissionConfigurationUid);
            return partner;
        }


    }
}
