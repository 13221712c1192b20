/*
 * Reads and deactivates integration partner records. Each method opens its own object context
 * named after itself and finds the partner by Uid through ListIntegrationPartnerFactory. Read
 * returns a DTO copy of the record. An unknown Uid makes Read return null and makes SetInactive
 * change nothing.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;

namespace cyviRix.FrameworkBO.Repositories.Transmissions
{
    public class IntegrationPartnerRepository : RepositoryBase, IIntegrationPartnerRepository
    {
        public IntegrationPartnerRepository(global::FrameworkBO.MobileNeo.IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {

        }

        public IntegrationPartnerDto Read(Guid integrationPartnerUid)
        {
            using (ObjectContext context = DBContextProvider.GetDefaultObjectContext("IntegrationPartnerRepository.Read"))
            {
                ListIntegrationPartnerFactory factory = new ListIntegrationPartnerFactory(context);
                ListIntegrationPartner listIntegrationPartner = factory.FindObject(integrationPartnerUid);

                if (listIntegrationPartner == null)
                {
                    return null;
                }

                return (Map(listIntegrationPartner));
            }
        }

        /// <summary>
        /// The entity is changed and saved through the same context it was loaded from, before the
        /// using block disposes it. An unknown Uid returns without an error and without saving.
        /// </summary>
        public void SetInactive(Guid integrationPartnerUid)
        {
            using (ObjectContext context = DBContextProvider.GetDefaultObjectContext("IntegrationPartnerRepository.SetInactive"))
            {
                ListIntegrationPartnerFactory factory = new ListIntegrationPartnerFactory(context);
                ListIntegrationPartner listIntegrationPartner = factory.FindObject(integrationPartnerUid);

                if (listIntegrationPartner == null)
                {
                    return;
                }

                listIntegrationPartner.Inactive = true;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Copies seven fields into a new DTO, so the caller keeps no reference to the entity once
        /// its context is disposed.
        /// </summary>
        private static IntegrationPartnerDto Map(ListIntegrationPartner lip)
        {
            return (new IntegrationPartnerDto()
            {
                IntegrationPartnerUid = lip.IntegrationPartnerUid,
                Name = lip.Name,
                Inactive = lip.Inactive,
                TestMode = lip.TestMode,
                AdditionalOutboundXml = lip.AdditionalOutboundXML,
                FieldsEditorControlAqn = lip.FieldsEditorControlAQN,
                ActivationHandlerAqn = lip.ActivationHandlerAQN
            });
        }
    }
}
