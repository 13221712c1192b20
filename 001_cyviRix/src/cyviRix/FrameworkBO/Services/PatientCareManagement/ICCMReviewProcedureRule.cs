/*
 * Declares a review procedure rule. CheckRule takes complexity, approved and provider minutes, the
 * other rules and the billing month, and returns a bool. The rule also exposes its code, units and
 * two flags.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.PatientCareManagement
{
    public interface ICCMReviewProcedureRule
    {
        bool CheckRule(bool isComplex, int approvedMinutes, int providerMinutes, List<ICCMReviewProcedureRule> rules, DateTime billMonth);
    
        string Code { get; }

        int Units { get; }

        bool IsComplex { get; }
        bool Applies { get; }
    }
}
