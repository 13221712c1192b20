/*
 * Maps an attachment type list row with name, inactive and review flags and a UserDefined value.
 * Columns go through the EntityObject helpers. The factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAttachmentType : EntityObject
    {
        public Guid AttachmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool NeedReview { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as an int, not a bool.
        /// </summary>
        public int UserDefined { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class ListAttachmentTypeFactory : ObjectFactory<ListAttachmentType>
    {
        public ListAttachmentTypeFactory(ObjectContext context) : base(context) { }
    }
}
