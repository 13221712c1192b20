/*
 * Produces a Cat1GeneratedDocument for a patient, visit, care plan and attachment group over a
 * date range inside a caller's context.
 */
using FrameworkBO.Util.Cat1Config;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces {
	public interface ICat1DocumentGenerator {
		Cat1GeneratedDocument Generate(ObjectContext objectContext, string purpose, ListCDASection cdaSection, Guid patientUid, Guid visitUid, Guid carePlanUid, Guid relAttachmentGroupUid, NeoDate startDate, NeoDate endDate);
	}
}
