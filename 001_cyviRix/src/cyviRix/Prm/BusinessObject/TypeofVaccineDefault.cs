/*
 * Holds default values for recording a vaccine of one type: dose, units, lot number, expiration
 * and VIS dates, and keys for manufacturer, route, site, funding source and VFC eligibility, with
 * a factory for finding such rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class TypeofVaccineDefault : EntityObject
    {
        public Guid TypeofVaccineDefaultUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// DateOnVIS and most keys are nullable, so a default can be left unset; ExpirationDate is
        /// a plain DateTime and cannot.
        /// </summary>
        public DateTime? DateOnVIS { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid? TypeofVaccineUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string VaccineDose { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid? VaccineFundingSourceUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string VaccineLotNo { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid? VaccineMfrUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Guid? VaccineRouteUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Guid? VaccineSiteUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string VaccineUnits { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid? VFCEligibilityUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
    }

    public class TypeofVaccineDefaultFactory : ObjectFactory<TypeofVaccineDefault>
    {
        public TypeofVaccineDefaultFactory(ObjectContext context) : base(context) { }
    }
}
