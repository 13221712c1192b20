/*
 * Holds a user-defined data entry with a name, notes, an external id, a display order and a find
 * table key, stored through the entity base, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListUserDefinedData : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A bare Guid with no related object property, so this class offers no way to navigate to
        /// the row it names.
        /// </summary>
        public Guid FindTableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A short, as on ListUIConfiguration and ListUserGroup.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
        public Guid UserDefinedDataUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListUserDefinedDataFactory : ObjectFactory<ListUserDefinedData>
    {
        public ListUserDefinedDataFactory(ObjectContext context) : base(context) { }
    }
}
