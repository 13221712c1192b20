/*
 * Factory for RecordDisclosureAudit objects, bound to the ObjectContext passed to its constructor.
 */
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RecordDisclosureAuditFactory : ObjectFactory<RecordDisclosureAudit>
    {
        public RecordDisclosureAuditFactory(ObjectContext context) : base(context) { }
    }
}
