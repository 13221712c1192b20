/*
 * Reads integration partners as transfer objects and marks a partner inactive. Each public method
 * opens its own object context with a label built from the class and method names, looks the
 * partner up by uid through a new factory, and disposes the context on return. A missing partner
 * makes Read return null and makes SetInactive do nothing.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.Repositories.Transmissions
{
    public class IntegrationPartnerRepository
    :   RepositoryBase
    ,   IIntegrationPartnerRepository
    {
        public IntegrationPartnerRepository(
            IAppServerDbContext appServerDbContext)
        :   base(
                appServerDbContext)
        {
        }

        /// <summary>
        /// Returns null when no partner has the uid. Mapping happens inside the using block, before
        /// the context is disposed.
        /// </summary>
        public IntegrationPartnerDto Read(
            Guid integrationPartnerUid)
        {
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(IntegrationPartnerRepository)}.Read"))
            {
                ListIntegrationPartnerFactory factory
                =   new ListIntegrationPartnerFactory(
                        objectContext);

                ListIntegrationPartner listIntegrationPartner
                =   factory
                    .FindObject(
                        integrationPartnerUid);

                return
                    listIntegrationPartner == null
                    ?   null
                    :   Map(
                            listIntegrationPartner);
            }
        }

        /// <summary>
        /// The Inactive flag is the only value changed. SaveChanges is then called on the same
        /// context that loaded the partner, with true and a timeout argument of 30.
        /// </summary>
        public void SetInactive(
            Guid integrationPartnerUid)
        {
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(IntegrationPartnerRepository)}.{nameof(SetInactive)}"))
            {
                ListIntegrationPartnerFactory factory
                =   new ListIntegrationPartnerFactory(
                        objectContext);

                ListIntegrationPartner listIntegrationPartner
                =   factory
                    .FindObject(
                        integrationPartnerUid);

                // An unknown uid returns before any save and raises no error.
                if (listIntegrationPartner == null)
                {
                    return;
                }

                listIntegrationPartner.Inactive = true;

                objectContext
                    .SaveChanges(
                        true,
                        30);
            }
        }

        /// <summary>
        /// Copies seven fields; the entity's XML- and AQN-suffixed names map to the DTO's Xml and
        /// Aqn spellings.
        /// </summary>
        private static IntegrationPartnerDto Map(
            ListIntegrationPartner listIntegrationPartner)
        {
            IntegrationPartnerDto integrationPartnerDto
            =   new IntegrationPartnerDto
                {
                    IntegrationPartnerUid       =   listIntegrationPartner.IntegrationPartnerUid,
                    Name                        =   listIntegrationPartner.Name,
                    Inactive                    =   listIntegrationPartner.Inactive,
                    TestMode                    =   listIntegrationPartner.TestMode,
                    AdditionalOutboundXml       =   listIntegrationPartner.AdditionalOutboundXML,
                    FieldsEditorControlAqn      =   listIntegrationPartner.FieldsEditorControlAQN,
                    ActivationHandlerAqn        =   listIntegrationPartner.ActivationHandlerAQN
                };
            
            return integrationPartnerDto;
        }
    }
}
