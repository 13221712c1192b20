/*
 * Maps a diagnosis category row with its Guid key and name. It has no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDiagnosisCategory : EntityObject
    {
        public Guid DiagnosisCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
