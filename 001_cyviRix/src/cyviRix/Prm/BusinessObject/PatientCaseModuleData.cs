/*
 * Stores one named block of module data for a patient case as a single string. The data is linked
 * back to its PatientCase through PatientCaseUid and carries who last changed it and when.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCaseModuleData : EntityObject
    {
        public Guid PatientCaseModuleDataUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// ModuleData is opaque text here; its format is set entirely by the code that writes it.
        /// </summary>
        public string ModuleData { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientCaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public PatientCase PatientCase { get { return GetRelatedObject<PatientCase>("PatientCaseUid"); } set { SetRelatedObject("PatientCaseUid", value); } }
        /// <summary>
        /// The entity name as a constant, equal to the class name, for code that refers to this
        /// entity by name.
        /// </summary>
        public const string CurrentEntityName = "PatientCaseModuleData";
    }

    public class PatientCaseModuleDataFactory : ObjectFactory<PatientCaseModuleData>
    {
        public PatientCaseModuleDataFactory(ObjectContext context) : base(context) { }
    }
}
