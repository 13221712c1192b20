/*
 * Records the outcome of a polled demographics update by queuing one chart-update action for each
 * identified entity in it. Accept and Reject differ only in the action value; both handle the
 * demographics record first, then each address, phone and email, and skip any entity whose
 * encrypted id is empty. Every queued item carries the whole update serialized as XML, together
 * with the same diagnostic details, and goes to the injected queue with the caller's object
 * context. The queue is the only state the service holds.
 */
using System;
using AppService.Core;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
	public class InteliChartDemographicsPollAcknowledgmentService : IInteliChartDemographicsPollAcknowledgmentService
	{
		private readonly ISaveChartUpdateActionQueue _saveChartUpdateActionQueue;

		public InteliChartDemographicsPollAcknowledgmentService(
			ISaveChartUpdateActionQueue saveChartUpdateActionQueue)
		{
			_saveChartUpdateActionQueue = saveChartUpdateActionQueue;
		}

		public void Reject(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdate, DiagnosticDetails diagnosticDetails)
		{
			AcknowledgeDemographicUpdate(objectContext, demographicsUpdate, ChartUpdateAction.Reject, diagnosticDetails);
			AcknowledgeAddressesUpdate(objectContext, demographicsUpdate, ChartUpdateAction.Reject, diagnosticDetails);
			AcknowledgePhonesUpdate(objectContext, demographicsUpdate, ChartUpdateAction.Reject, diagnosticDetails);
			AcknowledgeEmailsUpdate(objectContext, demographicsUpdate, ChartUpdateAction.Reject, diagnosticDetails);
		}

		public void Accept(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdate, DiagnosticDetails diagnosticDetails)
		{
			AcknowledgeDemographicUpdate(objectContext, demographicsUpdate, ChartUpdateAction.Accept, diagnosticDetails);
			AcknowledgeAddressesUpdate(objectContext, demographicsUpdate, ChartUpdateAction.Accept, diagnosticDetails);
			AcknowledgePhonesUpdate(objectContext, demographicsUpdate, ChartUpdateAction.Accept, diagnosticDetails);
			AcknowledgeEmailsUpdate(objectContext, demographicsUpdate, ChartUpdateAction.Accept, diagnosticDetails);
		}

		public IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid foreignObjectUid)
		{
			// When the chart update is committed, the foreign key in the transaction record is populated with this value. This helps
			// to uniquely id a specific person.
			return IcTransactedIdentifierParameters.CreateWithForeignObjectUid("SavePerson", "Person", foreignObjectUid);
		}

		private void AcknowledgeDemographicUpdate(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdate, ChartUpdateAction updateAction,
			DiagnosticDetails diagnosticDetails)
		{
			var demographics = demographicsUpdate.Demographics;
			// A missing demographics record is skipped without error, but when the record is
			// present its Id must be non-null because EncryptedValue is read directly.
			if (demographics == null || string.IsNullOrEmpty(demographics.Id.EncryptedValue))
			{
				return;
			}

			var updateActionDetails = CreateUpdateActionDetails(demographicsUpdate, updateAction, ChartUpdateEntityType.Demographics,
				diagnosticDetails, demographics.Id.EncryptedValue);
			QueueUpdateActionRequest(objectContext, updateActionDetails);
		}

		private void AcknowledgeAddressesUpdate(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdate, ChartUpdateAction updateAction,
			DiagnosticDetails diagnosticDetails)
		{
			// Addresses, Phones and Emails are enumerated without null checks, so the update must
			// carry non-null lists, though they may be empty; only Demographics may be null.
			foreach (var address in demographicsUpdate.Addresses)
			{
				// An entity without an encrypted id gets no queued action, and the rest of the
				// list is still processed.
				if (string.IsNullOrEmpty(address.Id.EncryptedValue))
				{
					continue;
				}

				var updateActionDetails = CreateUpdateActionDetails(demographicsUpdate, updateAction, ChartUpdateEntityType.Address, diagnosticDetails, address.Id.EncryptedValue);
				QueueUpdateActionRequest(objectContext, updateActionDetails);
			}
		}

		private void AcknowledgePhonesUpdate(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdate, ChartUpdateAction updateAction,
			DiagnosticDetails diagnosticDetails)
		{
			foreach (var phone in demographicsUpdate.Phones)
			{
				if (string.IsNullOrEmpty(phone.Id.EncryptedValue))
				{
					continue;
				}

				var updateActionDetails = CreateUpdateActionDetails(demographicsUpdate, updateAction, ChartUpdateEntityType.Phone,
					diagnosticDetails, phone.Id.EncryptedValue);
				QueueUpdateActionRequest(objectContext, updateActionDetails);
			}
		}

		private void AcknowledgeEmailsUpdate(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdate, ChartUpdateAction updateAction,
			DiagnosticDetails diagnosticDetails)
		{
			foreach (var email in demographicsUpdate.Emails)
			{
				if (string.IsNullOrEmpty(email.Id.EncryptedValue))
				{
					continue;
				}

				var updateActionDetails = CreateUpdateActionDetails(demographicsUpdate, updateAction, ChartUpdateEntityType.Email,
					diagnosticDetails, email.Id.EncryptedValue);
				QueueUpdateActionRequest(objectContext, updateActionDetails);
			}
		}

		/// <summary>
		/// The full update is serialized on each call, so every queued entity carries its own copy
		/// of the same XML. For example, demographics plus two addresses, one phone and no emails
		/// give four queued items; each has the whole update as UpdateContent and that entity's
		/// encrypted id as EntityId.
		/// </summary>
		private SaveChartUpdateActionDetails CreateUpdateActionDetails(DemographicsUpdateDto demographicsUpdate, ChartUpdateAction updateAction,
			ChartUpdateEntityType updateType, DiagnosticDetails diagnosticDetails, string entityId)
		{
			var details = new SaveChartUpdateActionDetails
			{
				Action = updateAction,
				UpdateType = updateType,
				EntityId = entityId,
				UpdateContent = SerializeObject(demographicsUpdate),
				DiagnosticDetails = diagnosticDetails
			};
			return details;
		}

		/// <summary>
		/// All queuing goes through this method, which passes the caller's object context to the
		/// queue unchanged.
		/// </summary>
		private void QueueUpdateActionRequest(ObjectContext objectContext, SaveChartUpdateActionDetails updateActionDetails)
		{
			_saveChartUpdateActionQueue.Queue(objectContext, updateActionDetails);
		}

		private string SerializeObject(DemographicsUpdateDto dto)
		{
			if (dto == null)
			{
				return null;
			}

			return XElementObjectSerializer.ToXElementWithoutNamespaces(dto).ToString();
		}
	}
}
