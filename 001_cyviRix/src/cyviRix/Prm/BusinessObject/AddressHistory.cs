/*
 * Records one of a person's addresses for a span of time, keeping the address as serialized text
 * with start and end moments. NewAddressHistory fills a fresh row from the person's current
 * address.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AddressHistory : EntityObject
    {
        /// <summary>
        /// The address is stored as text: each read rebuilds it with Address.Of, and each write
        /// stores Address.XmlOf of the new value.
        /// </summary>
        public Address Address1 { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public Guid AddressTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public NeoDate EndDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public DateTime EndDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Same EndDateTime value as the property above, typed as nullable so an open-ended row
        /// reads as null.
        /// </summary>
        public DateTime? EndDateTimeNull { get { return GetValue<DateTime?>("EndDateTime"); } set { SetValue(value, "EndDateTime"); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public NeoDate StartDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public DateTime StartDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime? StartDateTimeNull { get { return GetValue<DateTime?>("StartDateTime"); } set { SetValue(value, "StartDateTime"); } }

        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>Fills this history row with the person's current (first) address, starting now.</summary>
        public void NewAddressHistory(Person person)
        {
            PersonUid = person.PersonUid;
            // Start is the local clock at the time of the call, and the end is left untouched, so
            // a freshly filled row has no end.
            StartDateTimeNull = DateTime.Now;
            Address1.CopyFrom(person.Address1);
        }
    }

    public class AddressHistoryFactory : ObjectFactory<AddressHistory>
    {
        public AddressHistoryFactory(ObjectContext context) : base(context) { }
    }
}
