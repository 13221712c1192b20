/*
 * Holds the filters and options for one statement batch; StatementBatchCriteriaLoader fills it
 * from XML and AccountResponsiblePartyBalanceLookup turns it into query parameters. The
 * constructor gives ExcludeSuperbillStatuses and FinancialCenters empty lists and sets OnDemand to
 * None, so an instance that is not otherwise filled describes a regular batch with no selections.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.BatchProcessHandlers.Statements {
	public class StatementBatchCriteria {

		/// <summary>
		/// AccountResponsibleParty gets no default here. The loader assigns it only when it reads
		/// non-empty XML.
		/// </summary>
		public StatementBatchCriteria() {
			this.ExcludeSuperbillStatuses = new List<Guid>();
			this.FinancialCenters = new List<Guid>();
			this.OnDemand = StatementBatchDetailBase.OnDemands.None;
		}

		public Guid UserUid { get; set; }
		public bool StatementOnNewActivity { get; set; }
		public List<Guid> ExcludeSuperbillStatuses { get; set; }
		public Nullable<decimal> MinBalance { get; set; }
		public Nullable<decimal> MaxBalance { get; set; }
		public Nullable<Int32> DaysBack { get; set; }
		public Nullable<decimal> MinimalStatementAmount { get; set; }
		public string LastNameRange { get; set; }
		public List<Guid> FinancialCenters { get; set; }
		public Guid NameFormatUid { get; set; }
		public bool IsByFinancialCenter { get; set; }
		public List<Guid> AccountResponsibleParty { get; set; }
		public StatementBatchDetailBase.OnDemands OnDemand { get; set; }
		public bool SkipPdfGeneration { get; set; }
		public bool ArchiveOnCreation { get; set; }
	}
}
