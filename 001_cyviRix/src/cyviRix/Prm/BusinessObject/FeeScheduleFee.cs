/*
 * Works out billable time units for one procedure's fee in a fee schedule period. It starts from
 * the minutes between start and end, uses the bill time XML's hh/mm total instead when either part
 * parses, and rounds up to whole BillTimeUnitMinutes units.
 */
using System;
using System.Xml;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FeeScheduleFee : EntityObject
    {
        public Guid FeeScheduleFeeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FeeSchedulePeriodUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool UseBillTimeRule { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int BillTimeUnitMinutes { get { return GetValue<int>(); } set { SetValue(value); } }

        /// <summary>
        /// Units billed for the time spent (the BillableTime hh/mm total of the procedure's bill time XML, else end - start),
        /// one unit per started BillTimeUnitMinutes; null when this fee is not billed by time.
        /// </summary>
        public int? GetBillTimeUnitsIfAppropriate(string billTimeXml, DateTime billStartTime, DateTime billEndTime)
        {
            // A unit length of zero or less also returns null, so the division below never divides
            // by zero.
            if (!UseBillTimeRule || BillTimeUnitMinutes <= 0)
                return null;
            double minutes = (billEndTime - billStartTime).TotalMinutes;
            if (!string.IsNullOrEmpty(billTimeXml))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(billTimeXml);
                XmlElement total = doc.SelectSingleNode("BillableTime") as XmlElement;
                int hh, mm;
                // The single | runs both parses, so both outs are assigned. A part that is missing
                // or fails to parse counts as 0, so hh="1" alone gives 60 minutes. Only a root
                // element named BillableTime is found.
                if (total != null && int.TryParse(total.GetAttribute("hh"), out hh) | int.TryParse(total.GetAttribute("mm"), out mm))
                    minutes = hh * 60 + mm;
            }
            // Partial units round up: 50 minutes at 15-minute units gives ceil(3.33) = 4. A zero
            // or negative span gives 0.
            return minutes <= 0 ? 0 : (int)Math.Ceiling(minutes / BillTimeUnitMinutes);
        }
    }

    public class FeeScheduleFeeFactory : ObjectFactory<FeeScheduleFee>
    {
        public FeeScheduleFeeFactory(ObjectContext context) : base(context) { }
    }
}
