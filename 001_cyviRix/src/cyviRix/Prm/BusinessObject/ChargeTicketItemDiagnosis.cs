/*
 * Stores a diagnosis on a charge ticket item, with HCC community factor and model category values
 * and its lexical, parent lexical and SNOMED CT concept codes.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ChargeTicketItemDiagnosis : EntityObject
    {
        public Guid ChargeTicketItemDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public decimal HccCommunityFactors { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public int HccModelCat { get { return GetValue<int>(); } set { SetValue(value); } }
        public long LexicalCode { get { return GetValue<long>(); } set { SetValue(value); } }
        /// <summary>
        /// Held as long, because SNOMED CT concept identifiers can exceed the range of int.
        /// </summary>
        public long SnomedCTConceptId { get { return GetValue<long>(); } set { SetValue(value); } }
        public long ParentLexicalCode { get { return GetValue<long>(); } set { SetValue(value); } }
    }
}
