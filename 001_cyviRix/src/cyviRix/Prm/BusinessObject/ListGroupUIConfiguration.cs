/*
 * Saved UI configuration for a group, with its factory. It stores a Name, the Guid of its
 * configuration data type, an optional person restriction, a UserDefined flag and a last-modified
 * date.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListGroupUIConfiguration : EntityObject
    {
        public Guid GroupUIConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The property only gets and sets the stored value. Nothing in this class updates it when
        /// other fields change, so callers must set it themselves.
        /// </summary>
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A plain Guid with no related-object accessor. How an empty Guid is read is left to the
        /// calling code.
        /// </summary>
        public Guid RestrictedToPersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UIConfigurationDataTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool UserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class ListGroupUIConfigurationFactory : ObjectFactory<ListGroupUIConfiguration>
    {
        public ListGroupUIConfigurationFactory(ObjectContext context) : base(context) { }
    }
}
