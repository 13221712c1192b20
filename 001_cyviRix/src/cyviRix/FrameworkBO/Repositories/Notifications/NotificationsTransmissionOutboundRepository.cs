/*
 * Stores outbound notification messages as TransmissionOutbound rows, with each message serialized
 * as XML into the transmission control XML field. GetNotificationMessage and
 * SetNotificationMessage read and overwrite that XML by uid through
 * ITransmissionOutboundRepository. Create builds a new row from the transmission configuration
 * named in the message's identifier and writes the row's uid and transmission type back into the
 * message. In its finally block it serializes the message onto the row, saves it, and logs the
 * outcome. New rows start with status 0 and zero attempts, while the catch path sets status 500
 * and raises the attempt count to the configured maximum.
 */
using FrameworkBO.MobileNeo;
using Neo.Core;
using System;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Repositories.FormattingTemplate;
using cyviRix.FrameworkBO.FormattingTemplates;

namespace cyviRix.FrameworkBO.Repositories.Notifications
{
    public class NotificationsTransmissionOutboundRepository : RepositoryBase, INotificationsTransmissionOutboundRepository
    {
        readonly ITransmissionOutboundRepository transmissionOutboundRepository;
        readonly ITransmissionConfigurationRepository transmissionConfigurationRepository;

        public NotificationsTransmissionOutboundRepository(IDBContextProvider dbContextProvider,
            ITransmissionOutboundRepository transmissionOutboundRepository,
            ITransmissionConfigurationRepository transmissionConfigurationRepository) : base(dbContextProvider)
        {
            this.transmissionOutboundRepository = transmissionOutboundRepository;
            this.transmissionConfigurationRepository = transmissionConfigurationRepository;
        }

        public OutboundNotificationMessage GetNotificationMessage(Guid transmissionOutboundUid)
        {
            TransmissionOutboundDto tob = transmissionOutboundRepository.Read(transmissionOutboundUid);
            // An unknown uid returns null rather than throwing.
            if (tob == null)
            {
                return null;
            }

            // The stored control XML is deserialized directly into the message model.
            OutboundNotificationMessage onm = XElementObjectSerializer.FromXmlString<OutboundNotificationMessage>(tob.TransmissionControlXml);

            return onm;
        }

        public void SetNotificationMessage(Guid transmissionOutboundUid, OutboundNotificationMessage onm)
        {
            // A null message returns early and leaves the stored XML untouched.
            if (onm == null)
            {
                return;
            }
            // Namespaces are stripped, which is the same form Create writes, so
            // GetNotificationMessage can read either one back.
            string newTransmissionControlXml = XElementObjectSerializer.ToXElementWithoutNamespaces<OutboundNotificationMessage>(onm).ToString();
            transmissionOutboundRepository.SetTransmissionControlXml(transmissionOutboundUid, newTransmissionControlXml);
        }

        public NotificationSendResult Create(OutboundNotificationMessage onm)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("TransmissionOutboundRepository.Create"))
            {
                // This flag gates the serialize, save and log work in finally, and both the
                // success path and the catch path set it to true.
                bool transmissionControlXmlDirty = false;

                // The message and its Identifier must be non-null, and the configuration is used
                // without a null check. A failure here happens before the try block, so finally
                // does not run and nothing is saved.
                TransmissionConfigurationDto transmissionConfigDto = transmissionConfigurationRepository.Read(onm.Identifier.TransmissionConfigurationUid);
                TransmissionOutbound transmissionOutbound = CreateTransmissionOutbound(objectContext, transmissionConfigDto);

                // The uid and type are written into the message before serialization, so the
                // stored XML carries its own row's uid and transmission type.
                onm.Identifier.TransmissionOutboundUid = transmissionOutbound.TransmissionOutboundUid;
                onm.Identifier.TransmissionType = transmissionConfigDto.TransmissionType;

                try
                {
                    // RawMessage is left null, and the message content is held only in the control
                    // XML.
                    transmissionOutbound.RawMessage = null;

                    transmissionControlXmlDirty = true;

                    // Finally runs before this result reaches the caller, so the row has already
                    // been saved when IsSuccess is seen.
                    return new NotificationSendResult
                    {
                        IsSuccess = true,
                        TransmissionOutboundUid = transmissionOutbound.TransmissionOutboundUid,
                        ResultDetails = new NotificationSendResult.ResultDetailData
                                            {
                                                Summary = "Notification queued for sending"
                                            }
                    };

                }
                catch (NotificationServiceException nse)
                {
                    transmissionOutbound.Status = TransmissionOutboundBase.Statuss._500; // Fatal Exception
                    transmissionOutbound.LastError = nse.Message;
                    // The attempt count is raised straight to MaxSendAttempts, so it no longer
                    // starts from 0.
                    transmissionOutbound.NumberOfTransmissionAttempts = transmissionConfigDto.MaxSendAttempts;

                    transmissionControlXmlDirty = true;

                    // This failure result carries no TransmissionOutboundUid, even though finally
                    // still saves the row.
                    return new NotificationSendResult
                    {
                        IsSuccess = false,
                        ResultDetails = new NotificationSendResult.ResultDetailData
                                            {
                                                Summary = "Unable to queue notification for sending",
                                                Details = transmissionOutbound.LastError
                                            }
                    };
                }
                finally
                {
                    if (transmissionControlXmlDirty)
                    {
                        // Serialization happens after all changes to the message, so the stored
                        // XML includes the uid and type set above.
                        transmissionOutbound.TransmissionControlXML = XElementObjectSerializer.ToXElementWithoutNamespaces<OutboundNotificationMessage>(onm).ToString();

                        // A single SaveChanges persists the new row together with its status,
                        // error, attempts and XML.
                        objectContext.SaveChanges();

                        // LastError is assigned only on the catch path, so a non-null value
                        // selects the failure log line.
                        if (transmissionOutbound.LastError == null)
                        {
                            NotificationLogger.Current.Info(string.Format("TransmissionOutboundCreator: Created TransmissionOutbound {0}", transmissionOutbound.TransmissionOutboundUid));
                        }
                        else
                        {
                            NotificationLogger.Current.Info(string.Format("TransmissionOutboundCreator: TransmissionOutbound creation failed, {0}", transmissionOutbound.TransmissionOutboundUid)
                                + Environment.NewLine + transmissionOutbound.LastError);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only creates and initializes the row on the given context; saving is left to the
        /// caller's SaveChanges. The enqueue time is taken from DateTime.Now, which is local time.
        /// </summary>
        TransmissionOutbound CreateTransmissionOutbound(ObjectContext objectContext, TransmissionConfigurationDto tcDto)
        {
            TransmissionOutboundFactory transmissionOutboundFactory = new TransmissionOutboundFactory(objectContext);
            TransmissionOutbound transmissionOutbound = transmissionOutboundFactory.CreateObject();

            transmissionOutbound.TransmissionType = tcDto.TransmissionType;
            transmissionOutbound.Status = TransmissionOutbound.Statuss._0;
            transmissionOutbound.EnqueuedTimestamp = DateTime.Now;
            transmissionOutbound.NumberOfTransmissionAttempts = 0;

            return transmissionOutbound;
        }
    }
}
