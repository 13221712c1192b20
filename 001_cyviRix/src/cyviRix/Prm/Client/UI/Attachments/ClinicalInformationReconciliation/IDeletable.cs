/*
 * Deletes the object within the given object context.
 */
using Neo.Core;

namespace cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation
{
    public interface IDeletable
    {
        void DeleteObject(ObjectContext objectContext);
    }
}
