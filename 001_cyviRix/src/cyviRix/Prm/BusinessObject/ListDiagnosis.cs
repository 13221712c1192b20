/*
 * Maps a diagnosis list row that implements IDiagnosis. It carries a general code, separate ICD-9
 * and ICD-10 codes, and a code description and full description. CodeType is derived from the
 * codes rather than stored. The factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDiagnosis : EntityObject, IDiagnosis
    {
        public Guid ListDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Only this column decides CodeType. A row where both Code10 and Code9 are empty still
        /// reports ICD9.
        /// </summary>
        public string Code10 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code9 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CodeDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>ICD-10 when the row has an ICD-10 code, otherwise ICD-9.</summary>
        public DiagnosisCodeType CodeType { get { return string.IsNullOrEmpty(Code10) ? DiagnosisCodeType.ICD9 : DiagnosisCodeType.ICD10; } }
    }

    public class ListDiagnosisFactory : ObjectFactory<ListDiagnosis>
    {
        public ListDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
