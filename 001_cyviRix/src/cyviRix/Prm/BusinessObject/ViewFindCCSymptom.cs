/*
 * Entity object exposing two strings, EffectiveName and EffectiveSystemName, through GetValue and
 * SetValue, without a factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindCCSymptom : EntityObject
    {
        public string EffectiveName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EffectiveSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
