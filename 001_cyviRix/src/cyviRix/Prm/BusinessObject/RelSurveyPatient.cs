/*
 * Maps a row that assigns a survey to a patient: the two keys, flags for completion and one-time
 * use, and an effective and an expiration date. Nothing here compares the dates with the flags;
 * that is left to callers. The factory creates and queries rows within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelSurveyPatient : EntityObject
    {
        public bool Completed { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Both dates are non-nullable DateTime columns.
        /// </summary>
        public DateTime EffectiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool OneTime { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SurveyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelSurveyPatientFactory : ObjectFactory<RelSurveyPatient>
    {
        public RelSurveyPatientFactory(ObjectContext context) : base(context) { }
    }
}
