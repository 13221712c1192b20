/*
 * Reads outbound transmissions as transfer objects and replaces their transmission control XML.
 * Both public methods open their own object context and use a private finder that builds a factory
 * on that context and looks the record up by uid. Because of this, the update edits the same
 * object that its context then saves. A missing record makes Read return null and makes the update
 * do nothing.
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
    public class TransmissionOutboundRepository
    :   RepositoryBase
    ,   ITransmissionOutboundRepository
    {
        public TransmissionOutboundRepository(
            IAppServerDbContext appServerDbContext)
        :   base(
                appServerDbContext)
        {
        }

        public TransmissionOutboundDto Read(
            Guid transmissionOutboundUid)
        {
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(TransmissionOutboundRepository)}.{nameof(Read)}"))
            {
                TransmissionOutbound transmissionOutbound
                =   FindTransmissionOutbound(
                        objectContext,
                        transmissionOutboundUid);

                // Mapping runs before the context is disposed, and only three fields reach the
                // DTO.
                return
                    transmissionOutbound == null
                    ?   null
                    :   Map(
                            transmissionOutbound);
            }
        }

        /// <summary>
        /// Replaces the whole control XML with the given string, with no parsing or merge against
        /// the stored value. It then saves with true and a timeout argument of 30.
        /// </summary>
        public void SetTransmissionControlXml(
            Guid transmissionOutboundUid,
            string xml)
        {
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(TransmissionOutboundRepository)}.{nameof(SetTransmissionControlXml)}"))
            {
                TransmissionOutbound transmissionOutbound
                =   FindTransmissionOutbound(
                        objectContext,
                        transmissionOutboundUid);

                // An unknown uid returns before saving, and nothing tells the caller that the XML
                // was not stored.
                if (transmissionOutbound == null)
                {
                    return;
                }

                transmissionOutbound.TransmissionControlXML = xml;

                objectContext
                    .SaveChanges(
                        true,
                        30);
            }
        }
        
        /// <summary>
        /// Takes the caller's context rather than opening one, so the object it returns is tied to
        /// the context that the caller later saves and disposes.
        /// </summary>
        private TransmissionOutbound FindTransmissionOutbound(
            ObjectContext objectContext,
            Guid transmissionOutboundUid)
        {
            TransmissionOutboundFactory factory
            =   new TransmissionOutboundFactory(
                    objectContext);

            TransmissionOutbound transmissionOutbound
            =   factory
                .FindObject(
                    transmissionOutboundUid);

            return transmissionOutbound;
        }

        private static TransmissionOutboundDto Map(
            TransmissionOutbound transmissionOutbound)
        {
            TransmissionOutboundDto transmissionOutboundDto
            =   new TransmissionOutboundDto
                {
                    TransmissionOutboundUid         =   transmissionOutbound.TransmissionOutboundUid,
                    TransmissionType                =   transmissionOutbound.TransmissionType,
                    TransmissionControlXml          =   transmissionOutbound.TransmissionControlXML
                };

            return transmissionOutboundDto;
        }

    }
}
