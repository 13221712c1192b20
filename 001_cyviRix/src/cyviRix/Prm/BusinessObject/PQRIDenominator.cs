/*
 * Holds one PQRIDenominator entity: a Codes string with a code type key, an operative key and a
 * DisplayOrder for sorting. No factory class is declared beside it in this file.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PQRIDenominator : EntityObject
    {
        public Guid PQRIDenominatorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CodeTypeMiscUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// All codes sit in one string; this class does not split it.
        /// </summary>
        public string Codes { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid OperativeMiscUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
