/*
 * Holds the totals of one imported claims report: report number, import and processing dates, and
 * claim counts and charges, both in total and accepted. A factory binds the ObjectFactory base to
 * an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eReportDetails : EntityObject
    {
        /// <summary>
        /// Accepted and total values are stored independently, and none is derived from another
        /// here.
        /// </summary>
        public decimal acceptedCharges { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public int acceptedClaims { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid eReportDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime importDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime messageProcessDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string reportNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public decimal totalCharge { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public int totalClaims { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class eReportDetailsFactory : ObjectFactory<eReportDetails>
    {
        public eReportDetailsFactory(ObjectContext context) : base(context) { }
    }
}
