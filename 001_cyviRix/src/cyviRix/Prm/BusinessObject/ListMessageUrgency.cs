/*
 * Maps a message urgency row with its colour in two forms, a display order, default and inactive
 * flags, and an urgent type number.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMessageUrgency : EntityObject
    {
        /// <summary>
        /// Color (an int) and HTMLColor (a string) are separate columns, and nothing here keeps
        /// them describing the same colour.
        /// </summary>
        public int Color { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string HTMLColor { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDefault { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MessageUrgencyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public int UrgentTypeID { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// A row whose UrgentTypeID equals 1 matches this constant; no other numbers are named
        /// here.
        /// </summary>
        public const int URGENT_TYPE_ID_URGENT = 1;
    }

    public class ListMessageUrgencyFactory : ObjectFactory<ListMessageUrgency>
    {
        public ListMessageUrgencyFactory(ObjectContext context) : base(context) { }
    }
}
