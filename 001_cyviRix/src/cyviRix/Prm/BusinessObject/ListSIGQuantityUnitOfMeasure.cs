/*
 * Describes a unit of measure for quantities with a code, an NCItCode, a name, notes and
 * prescription text, keyed by SIGQuantityUnitOfMeasureUid, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListSIGQuantityUnitOfMeasure : EntityObject
    {
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NCItCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Kept apart from Name, so the text used on a prescription can differ from the unit's
        /// name.
        /// </summary>
        public string PrescriptionText { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SIGQuantityUnitOfMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListSIGQuantityUnitOfMeasureFactory : ObjectFactory<ListSIGQuantityUnitOfMeasure>
    {
        public ListSIGQuantityUnitOfMeasureFactory(ObjectContext context) : base(context) { }
    }
}
