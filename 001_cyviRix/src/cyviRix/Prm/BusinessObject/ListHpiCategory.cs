/*
 * HPI category entry with a Guid key and the text used to phrase its findings, as a
 * natural-language form plus positive and negative prefixes. It also records which kind of finding
 * is shown in bold. The file declares no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListHpiCategory : EntityObject
    {
        public Guid ListHpiCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public BoldFindings BoldFinding { get { return GetValue<BoldFindings>(); } set { SetValue(value); } }
        public string NaturalLanguage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NegativePrefix { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A single boolean, separate from BoldFinding. The class does not tie the two together.
        /// </summary>
        public bool PositiveNegative { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string PositivePrefix { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// BoldFinding values map to Negative = 0 and Positive = 1. A stored value outside these
        /// two still casts to the enum without error.
        /// </summary>
        public enum BoldFindings { Negative = 0, Positive = 1 }
    }
}
