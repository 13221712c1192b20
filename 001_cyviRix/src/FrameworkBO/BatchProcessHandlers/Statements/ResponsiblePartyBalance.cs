/*
 * Carries one responsible party's statement balance, optionally with a financial center and an
 * access code.
 */
using System;

namespace FrameworkBO.BatchProcessHandlers.Statements {
	public class ResponsiblePartyBalance {
		public Guid AccountResponsiblePartyUid { get; set; }
		public Guid FinancialCenter { get; set; }
		public decimal Balance { get; set; }
		public string AccessCode { get; set; }
	}
}
