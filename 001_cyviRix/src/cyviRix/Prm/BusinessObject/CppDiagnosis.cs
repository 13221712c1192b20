/*
 * Entity exposing only its CppDiagnosisUid key, read and written through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CppDiagnosis : EntityObject
    {
        public Guid CppDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
