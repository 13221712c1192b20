/*
 * Maps one SNOMED description row: its own MasterSnomedDescriptionUid key, a separate
 * DescriptionUid, and the conceptId and term strings, whose lower-case names stand as declared.
 * The factory is built on an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MasterSnomedDescription : EntityObject
    {
        public Guid MasterSnomedDescriptionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DescriptionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string conceptId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string term { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MasterSnomedDescriptionFactory : ObjectFactory<MasterSnomedDescription>
    {
        public MasterSnomedDescriptionFactory(ObjectContext context) : base(context) { }
    }
}
