/*
 * Holds one visit search row: the patient's name and Uid and the visit's date and time.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindVisit : EntityObject
    {
        public string PatientName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// VisitDate is a DateTime, whereas ViewFormTitleVisit holds its VisitDate as a string.
        /// </summary>
        public DateTime VisitDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }
}
