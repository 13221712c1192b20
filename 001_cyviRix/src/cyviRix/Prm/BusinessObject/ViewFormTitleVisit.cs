/*
 * Holds the text that makes up a visit's form title, together with the EntityMap that ties those
 * columns to the ViewFormTitleVisit type. Apart from Uid, every column is a string. Dates, gender
 * and insurance therefore arrive as display text, ready to use.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The caption columns of a visit's form title, one row per visit (Uid is the visit's).</summary>
    public class ViewFormTitleVisit : EntityObject
    {
        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// VisitDate and Birthdate are strings, not dates. Comparing or sorting them goes by text,
        /// not by time.
        /// </summary>
        public string VisitDate { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MedicalRecordNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Birthdate { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Gender { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// InsuranceCarrier and InsurancePlan are display names only. The row carries no Uid for
        /// either.
        /// </summary>
        public string InsuranceCarrier { get { return GetValue<string>(); } set { SetValue(value); } }
        public string InsurancePlan { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AppointmentStatus { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    /// <summary>The entity map of ViewFormTitleVisit (its columns and key).</summary>
    public class ViewFormTitleVisitMap : EntityMap
    {
        /// <summary>
        /// Passes typeof(ViewFormTitleVisit) to the EntityMap base, which binds this map to that
        /// entity type.
        /// </summary>
        public ViewFormTitleVisitMap() : base(typeof(ViewFormTitleVisit)) { }
    }
}
