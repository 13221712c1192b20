/*
 * Maps a patient program row with its display colour, toolbar text, notes and flags.
 * ListPatientProgramFactory creates and finds these rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListPatientProgram : EntityObject
    {
        public int Color { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// IsUserDefined (a bool) and UserDefined (a short) are two separate columns, and setting
        /// one does not change the other.
        /// </summary>
        public bool IsUserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientProgramUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ToolbarText is stored apart from Name, so the two can differ.
        /// </summary>
        public string ToolbarText { get { return GetValue<string>(); } set { SetValue(value); } }
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }

    public class ListPatientProgramFactory : ObjectFactory<ListPatientProgram>
    {
        public ListPatientProgramFactory(ObjectContext context) : base(context) { }
    }
}
