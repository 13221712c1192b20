/*
 * Reads a transmission outbound record as a DTO and replaces its transmission control XML. Both
 * public methods open their own object context and find the record through
 * FindTransmissionOutbound, passing that context in. A missing record makes Read return null and
 * makes SetTransmissionControlXml do nothing.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Repositories.Transmissions
{
    public class TransmissionOutboundRepository : RepositoryBase, ITransmissionOutboundRepository
    {
        public TransmissionOutboundRepository(global::FrameworkBO.MobileNeo.IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {

        }

        public TransmissionOutboundDto Read(Guid transmissionOutboundUid)
        {
            using (ObjectContext context = DBContextProvider.GetDefaultObjectContext("TransmissionOutboundRepository.Read"))
            {
                TransmissionOutbound transmissionOutbound = FindTransmissionOutbound(context, transmissionOutboundUid);

                if (transmissionOutbound == null)
                {
                    return null;
                }

                return (Map(transmissionOutbound));
            }
        }

        public void SetTransmissionControlXml(Guid transmissionOutboundUid, string xml)
        {
            using (ObjectContext context = DBContextProvider.GetDefaultObjectContext("TransmissionOutboundRepository.SetTransmissionControlXml"))
            {
                TransmissionOutbound transmissionOutbound = FindTransmissionOutbound(context, transmissionOutboundUid);

                if (transmissionOutbound == null)
                {
                    return;
                }

                // The given string replaces the stored control XML as a whole; nothing is merged
                // with the old value.
                transmissionOutbound.TransmissionControlXML = xml;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Uses the caller's context instead of opening one, so the returned entity belongs to the
        /// context that the caller saves and disposes.
        /// </summary>
        private TransmissionOutbound FindTransmissionOutbound(ObjectContext objectContext, Guid transmissionOutboundUid)
        {
            TransmissionOutboundFactory factory = new TransmissionOutboundFactory(objectContext);
            TransmissionOutbound newRecord = factory.FindObject(transmissionOutboundUid);
            return newRecord;
        }

        /// <summary>
        /// Copies only the Uid, the transmission type and the control XML into the DTO.
        /// </summary>
        private static TransmissionOutboundDto Map(TransmissionOutbound tob)
        {
            return (new TransmissionOutboundDto()
            {
                TransmissionOutboundUid = tob.TransmissionOutboundUid,
                TransmissionType = tob.TransmissionType,
                TransmissionControlXml = tob.TransmissionControlXML
            });
        }
    }
}
