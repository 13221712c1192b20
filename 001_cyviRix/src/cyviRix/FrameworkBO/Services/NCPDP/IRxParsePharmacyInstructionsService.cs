/*
 * Declares checks on pharmacy instruction text for benefit and diagnosis content. There are plain
 * Is tests, IsError tests that also need an ObjectContext, Extract methods returning a pair of
 * strings, and a scrub returning the rewritten instructions.
 */
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public interface IRxParsePharmacyInstructionsService
    {
        string AutoScrubBenefitInPharmacyInstructions(string instructions);
        bool IsErrorBenefitInPharmacyInstructions(ObjectContext objectContext, string instructions);
        bool IsErrorDxInPharmacyInstructions(ObjectContext objectContext, string instructions);
        bool IsBenefitInPharmacyInstructions(string instructions);
        bool IsDxInPharmacyInstructions(string instructions);
        Tuple<string, string> ExtractBenefitInPharmacyInstructions(string instructions);
        Tuple<string, string> ExtractDxInPharmacyInstructions(string instructions);
    }
}
