/*
 * Holds one medication history detail as two XML strings, for benefits and for medication, plus
 * the directions both as free text and in structured form, all stored through the EntityObject
 * base.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eRxMedicationHistoryDetail : EntityObject
    {
        public string BenefitsXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MedicationXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SigTextDirection { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StructuredSIGDirection { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
