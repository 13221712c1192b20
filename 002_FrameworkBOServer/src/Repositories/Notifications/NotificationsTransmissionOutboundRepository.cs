/*
 * Stores outbound notification messages as XML on transmission outbound records.
 * GetNotificationMessage and SetNotificationMessage read and write that XML through the
 * transmission outbound repository. Create inserts a new record in status New, stamps the record's
 * uid and transmission type into the message, and saves the message as the record's control XML.
 * It reports success or failure through a NotificationSendResult and writes a log line once the
 * record is saved.
 */
using System;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Repositories.Notifications
{
	public class NotificationsTransmissionOutboundRepository : RepositoryBase, INotificationsTransmissionOutboundRepository
	{
		private readonly ITransmissionOutboundRepository transmissionOutboundRepository;
		private readonly ITransmissionConfigurationRepository transmissionConfigurationRepository;



		public NotificationsTransmissionOutboundRepository(IAppServerDbContext appServerDbContext, ITransmissionOutboundRepository transmissionOutboundRepository, ITransmissionConfigurationRepository transmissionConfigurationRepository) 
            : base(appServerDbContext)
		{
			this.transmissionOutboundRepository = transmissionOutboundRepository;
			this.transmissionConfigurationRepository = transmissionConfigurationRepository;
		}

		public OutboundNotificationMessage GetNotificationMessage(Guid transmissionOutboundUid)
		{
			// An unknown uid gives null; for a found record, its control XML is deserialized
			// directly.
			var transmissionOutboundDto = transmissionOutboundRepository.Read(transmissionOutboundUid);
			if (transmissionOutboundDto == null)
			{
				return null;
			}
			
			return XElementObjectSerializer.FromXmlString<OutboundNotificationMessage>(transmissionOutboundDto.TransmissionControlXml);
		}

		public void SetNotificationMessage(Guid transmissionOutboundUid, OutboundNotificationMessage onm)
		{
			// A null message is ignored and the stored XML stays as it was.
			if (onm == null)
			{
				return;
			}
			
			// Written without namespaces, the same way Create writes it.
			var xml = XElementObjectSerializer.ToXElementWithoutNamespaces(onm).ToString();
			transmissionOutboundRepository.SetTransmissionControlXml(transmissionOutboundUid, xml);
		}
	
        public NotificationSendResult Create(OutboundNotificationMessage onm)
        {
            using (var objectContext = AppServerDbContext.GetDefaultObjectContext("TransmissionOutboundRepository.Create"))
            {
                var isDirty = false;

                // Settings for the configured transmission: its type goes onto both record and
                // message, and its MaxSendAttempts is used on failure.
                var tcDto = transmissionConfigurationRepository.Read(onm.Identifier.TransmissionConfigurationUid);

                var transmissionOutbound = CreateTransmissionOutbound(objectContext, tcDto);

                // These identifier values are set before the finally block writes the XML, so the
                // saved XML contains the new record's uid and type.
                onm.Identifier.TransmissionOutboundUid = transmissionOutbound.TransmissionOutboundUid;
                onm.Identifier.TransmissionType = tcDto.TransmissionType;

                try
                {
                    transmissionOutbound.RawMessage = null;
                    // The flag decides in finally whether anything is saved. If an exception other
                    // than NotificationServiceException is thrown before it is set, the new object
                    // is not saved.
                    isDirty = true;

                    return new NotificationSendResult
                    {
                        IsSuccess = true,
                        TransmissionOutboundUid = transmissionOutbound.TransmissionOutboundUid,
                        ResultDetails = new NotificationSendResult.ResultDetailData
                        {
                            Summary = "Notification queued for sending",
                        },
                    };
                }
                catch (NotificationServiceException ex)
                {
                    // Marked failed, with attempts already at the configured maximum and the error
                    // kept in LastError for both the result and the log.
                    transmissionOutbound.Status = TransmissionOutbound.Statuss.TransmissionOutput_FailedWithInvalidDataError_Invalid_Failed;
                    transmissionOutbound.LastError = ex.Message;
                    transmissionOutbound.NumberOfTransmissionAttempts = tcDto.MaxSendAttempts;
                    isDirty = true;

                    return new NotificationSendResult
                    {
                        IsSuccess = false,
                        ResultDetails = new NotificationSendResult.ResultDetailData
                        {
                            Summary = "Unable to queue notification for sending",
                            Details = transmissionOutbound.LastError,
                        },
                    };
                }
                finally 
                {
					// Runs after the return value is built, so SaveChanges completes before the
					// caller gets the result, and an exception from it replaces that result.
					if (isDirty)
					{
						transmissionOutbound.TransmissionControlXML = XElementObjectSerializer.ToXElementWithoutNamespaces(onm).ToString();
						objectContext.SaveChanges();

						// In this method LastError is assigned only in the catch block, so null
						// here indicates the success path.
						if (transmissionOutbound.LastError == null)
						{
							NotificationLogger.Current.Info(string.Format("TransmissionOutboundCreator: Created TransmissionOutbound {0}", transmissionOutbound.TransmissionOutboundUid));
						}
						else
						{
							NotificationLogger.Current.Info(string.Format("TransmissionOutboundCreator: TransmissionOutbound creation failed, {0}", transmissionOutbound.TransmissionOutboundUid) + Environment.NewLine + transmissionOutbound.LastError);
						}
					}
                }
            }
        }

		#region Create TransmissionOutbound

		private TransmissionOutbound CreateTransmissionOutbound(Neo.Core.ObjectContext objectContext, TransmissionConfigurationDto tcDto)
		{
			TransmissionOutboundFactory factory = new TransmissionOutboundFactory(objectContext);
			TransmissionOutbound transmissionOutbound = factory.CreateObject();

			transmissionOutbound.TransmissionType = tcDto.TransmissionType;
			transmissionOutbound.Status = TransmissionOutbound.Statuss.TransmissionOutput_OutGoing_New;
			// Local time, not UTC.
			transmissionOutbound.EnqueuedTimestamp = DateTime.Now;
			transmissionOutbound.NumberOfTransmissionAttempts = 0;
			
			return transmissionOutbound;
		}
		
		#endregion

    }
}
