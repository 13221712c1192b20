using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.PatientCareManagement
{
    /// <summary>
    /// Used to store values pertaining to a CCM Review rule, which determines which billing procedures should be added to a superbill and how many units to bill
    /// This class serves as the base class for individual implentations pertaining to the review of CCM Superbill procedures
    /// </summary>
    public class CCMReviewProcedureRule
    {
        protected int units;
        protected string code;
        protected bool isComplex;
        protected bool applies;

        public CCMReviewProcedureRule(string code, int units)
        {
            this.units = units;
            this.code = code;
            applies = false;
        }
    }

    /// <summary>
    /// Represents CCM 99490 rule
    /// </summary>
    public class CCM_99490 : CCMReviewProcedureRule, ICCMReviewProcedureRule
    {
        /// <summary>
        /// Bills one unit of 99490 for non-complex care of at least 20 minutes.
        /// </summary>
        public CCM_99490() : base("99490", 1) {}
        public bool CheckRule(bool isComplex, int approvedMinutes, int providerMinutes, List<ICCMReviewProcedureRule> ccmRules, DateTime billMonth)
        {
            // Provider minutes or any complex rule that already applies cancels this rule; order
            // in the rule list matters, since only rules checked earlier have set Applies.
            if (isComplex || ccmRules.FindIndex(x => x.IsComplex && x.Applies) >= 0 || providerMinutes != 0)
            {
                // With under 20 minutes neither branch runs and Applies keeps its last value,
                // which starts false.
                applies = false;
            }
            else if (!isComplex && approvedMinutes >= 20)
            {
                applies = true;
            }
            return applies;
        }

        public string Code { get { return code; } }
        public int Units { get { return units; } }
        public bool IsComplex { get { return isComplex; } }
        public bool Applies { get { return applies; } }
    }
}
