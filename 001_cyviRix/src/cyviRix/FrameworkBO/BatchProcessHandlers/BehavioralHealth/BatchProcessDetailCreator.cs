/*
 * Parses the batch's parameter XML and splits the findPatients uids. It looks up each patient,
 * stages a detail for each one in the object context, and writes all of them with a single
 * SaveChanges at the end.
 */
namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth
{
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>
    /// Creates the details of a behavioral health batch: one selected detail per patient the batch's parameters name
    /// (the findPatients control, semicolon-separated uids), inactive patients only when checkIncludeInactivePatients is set.
    /// </summary>
    internal class BatchProcessDetailCreator : BatchProcessDetailCreatorBase
    {
        public void Create(ObjectContext objectContext, BatchProcess batchProcess, Guid userUid, CancellationToken ct)
        {
            // Empty parameters become an empty Parameters root, so the lookup below finds no
            // control and the method returns without saving.
            var xd = string.IsNullOrEmpty(batchProcess.Parameters) ? new XDocument(new XElement("Parameters")) : XDocument.Parse(batchProcess.Parameters);
            var element = xd.Root.XPathSelectElement("./Control[@Name='findPatients']");
            var patientUids = element == null ? null : (string)element.Attribute("Guid");
            if (string.IsNullOrEmpty(patientUids))
            {
                return;
            }
            bool includeInactive = GetCheckbox(xd, "checkIncludeInactivePatients", false);

            var detailFactory = new BatchProcessDetailFactory(objectContext);
            // Each piece must parse as a Guid, so an empty piece, such as one from a trailing
            // semicolon, throws before anything is saved. Distinct keeps a uid listed twice from
            // getting two details.
            foreach (var patientUid in patientUids.Split(';').Select(Guid.Parse).Distinct())
            {
                if (ct.IsCancellationRequested)
                {
                    // Returning here skips SaveChanges, so this method does not save the details
                    // created so far.
                    return;
                }
                var patient = new PatientFactory(objectContext).FindFirst("PersonUid = {0}", patientUid);
                if (patient == null || (patient.Inactive && !includeInactive))
                {
                    continue;
                }
                var detail = detailFactory.CreateObject();
                detail.BatchProcessUid = batchProcess.BatchProcessUid;
                detail.Uid = patientUid;
                detail.LastModifiedByUid = userUid;
                detail.Selected = true;
            }
            objectContext.SaveChanges();
        }
    }
}
