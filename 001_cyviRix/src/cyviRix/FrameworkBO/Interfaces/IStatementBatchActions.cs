/*
 * Batch statement actions: creating attachments for chosen detail rows, asynchronously or
 * synchronously, recording a selection of batch details, and submitting details to an electronic
 * payer.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Core.Models.BatchProcess;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
	public interface IStatementBatchActions
	{
		/// <summary>
		/// The async and sync variants take the same batch id, detail ids and server URI; only the
		/// return wrapping differs.
		/// </summary>
		Task<ActionResult> CreateAttachments(Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri);
		
		ActionResult CreateAttachmentsSync(Guid batchProcessUid, List<Guid> batchProcessDetailUids, string serverUri);

		void SetSelectedBatchProcessDetail(ObjectContext objectContext, SelectedBatchDetailsDto selectedBatchDetails);

		/// <summary>
		/// Both portal-only flags are optional and default to false.
		/// </summary>
		ActionResult SubmitToElectronicPayer(Guid batchProcessUid, ICollection<Guid> batchProcessDetailUids, Guid partnerHl7PartnerMessageUid, bool includePortalOnlyRequested = false, bool overideIncludePortalOnlyInSubmit = false);
	}
}
