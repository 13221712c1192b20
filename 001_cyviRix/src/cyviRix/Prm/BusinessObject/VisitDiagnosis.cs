/*
 * Adds to a visit diagnosis row the code system it uses, read from its code columns, and gives a
 * factory bound to one object context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// A row with neither code filled in still reports ICD9.
    /// </summary>
    public class VisitDiagnosis : VisitDiagnosisBase, IDiagnosis
    {
        /// <summary>ICD-10 when the row has an ICD-10 code, otherwise ICD-9.</summary>
        public DiagnosisCodeType CodeType { get { return string.IsNullOrEmpty(Code10) ? DiagnosisCodeType.ICD9 : DiagnosisCodeType.ICD10; } }
    }

    public class VisitDiagnosisFactory : ObjectFactory<VisitDiagnosis>
    {
        public VisitDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
