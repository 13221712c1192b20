/*
 * Produces a Cat1 document for a CDA section by handing the caller's patient, visit, care plan,
 * attachment group and date range to a creator that is loaded by type name at run time. Generate
 * first checks the section's UseCat1DocumentGenerator flag and only then calls
 * GenerateCat1Document. A null section or an unflagged one raises a DeveloperException instead.
 * The class keeps no state between calls.
 */
#nullable disable
using System;
using FrameworkBO.Util.Cat1Config;
using Framework.Activation;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration {
    /// <summary>
    /// This class is a version of the C# DocumentGenerator that is used by FrameworkBO for creating patient chart documents.
    /// This class delegates the document creation to the PQRSUtil.Cat1DocumentCreator if
    /// the specified cdaSection requests it (useCat1DocumentGenerator = 1).
    /// </summary>
    public class Cat1DocumentGenerator : ICat1DocumentGenerator {
        #region GenerateDocument

        public Cat1GeneratedDocument Generate(ObjectContext objectContext, string purpose, ListCDASection cdaSection,
                                              Guid patientUid, Guid visitUid, Guid carePlanUid, Guid relAttachmentGroupUid,
                                              NeoDate startDate, NeoDate endDate) {
            Cat1GeneratedDocument generatedDocument;
            // A null cdaSection also lands in the else branch, where string interpolation renders
            // it as empty text in the exception message.
            if (UseCat1CdaGenerator(cdaSection)) {
                generatedDocument = GenerateCat1Document(objectContext, purpose, cdaSection, patientUid, visitUid, carePlanUid,
                                                         relAttachmentGroupUid, startDate, endDate);
            } else {
                var msg = $"Cat1DocumentGenerator, non CCDA type document, CdaSection: {cdaSection}";
                throw new DeveloperException(msg);
            }

            return generatedDocument;
        }
        #endregion

        #region Private Methods

        private Cat1GeneratedDocument GenerateCat1Document(
                ObjectContext objectContext, string purpose, ListCDASection cdaSection, Guid patientUid,
                Guid visitUid, Guid carePlanUid, Guid relAttachmentGroupUid, NeoDate startDate, NeoDate endDate) {

            // The creator is found only through the assembly-qualified name string, so renaming or
            // moving that type breaks this at run time, not at compile time. The cast throws if
            // the created object does not implement ICat1DocumentCreator.
            var creator = (ICat1DocumentCreator) TypeResolver.CreateInstance( "PQRSUtil.Cat1.Cat1DocumentCreator, PQRSUtil");

            // cdaSection is known to be non-null here because Generate checked it before calling.
            // The section supplies both RuleMeasureUid and CDASectionUid.
            var args = new Cat1DocumentCreationArguments(cdaSection.RuleMeasureUid, purpose, true, true) {
                                                                                                     CdaSectionUid = cdaSection.CDASectionUid,
                                                                                                     PatientUid = patientUid,
                                                                                                     VisitUid = visitUid,
                                                                                                     CarePlanUid = carePlanUid,
                                                                                                     RelAttachmentGroupUid = relAttachmentGroupUid,
                                                                                                     StartDate = startDate,
                                                                                                     EndDate = endDate
                                                                                                 };

            // The result is returned unchanged to Generate's caller.
            var generatedDocument = creator.GenerateCat1Document(objectContext, args, string.Empty);

            return generatedDocument;
        }

        private bool UseCat1CdaGenerator(ListCDASection cdaSection) {
            // The && short-circuits, so a null section yields false and its flag is never read.
            var useCat1CdaGenerator = cdaSection != null && cdaSection.UseCat1DocumentGenerator;
            return useCat1CdaGenerator;
        }
        #endregion
    }
}
