/*
 * Builds one visit with four procedures, one for each case of the checkout warning, and saves
 * them. It then reloads the visit in a fresh context and checks that
 * ProcessVisitProcedureDiagnosis flags it and names exactly two procedures, one per message line.
 */
using System.IO;
using cyviRix.FrameworkBO.Financials;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// The reimbursement-rule warning at checkout: a procedure with no diagnosis, and one that breaks a diagnosis rule
    /// nobody overrode, are named; an overridden or deleted one is not.
    /// </summary>
    [Collection("Start")]
    public class ReimbursementDiagnosisWarningTests
    {
        [Fact]
        public void ProceduresWithoutDiagnosisOrBreakingADiagnosisRuleAreNamed()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Visit visit = new VisitFactory(context).CreateObject();
                // One row per case: no diagnosis; a diagnosis that breaks a rule; a broken rule
                // that was overridden; a deleted row. Only the first two may appear in the
                // message.
                AddProcedure(visit, "99213", "Office visit", false, false, false, false);
                AddProcedure(visit, "80053", "Metabolic panel", true, true, false, false);
                AddProcedure(visit, "85025", "Blood count", true, true, true, false);
                AddProcedure(visit, "93000", "ECG", false, false, false, true);
                context.SaveChanges();

                string message;
                // The check gets the visit through a new ObjectContext, so it works on what was
                // saved, not on the objects the first context still holds.
                bool flagged = ProcessReimbursementRulesServer.ProcessVisitProcedureDiagnosis(new ObjectContext().GetObject<Visit>(visit.VisitUid), out message);

                Assert.True(flagged);
                // Splitting on both CRLF and LF keeps the comparison independent of the newline
                // used. The expected order is the order in which the procedures were added.
                Assert.Equal(new[] { "(99213) Office visit", "(80053) Metabolic panel violated a diagnosis reimbursement rule" },
                    message.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None));
            }
        }

        static void AddProcedure(Visit visit, string code, string name, bool withDiagnosis, bool breaksRule, bool overridden, bool deleted)
        {
            VisitProcedure procedure = new VisitProcedureFactory(visit.Context).CreateObject();
            procedure.VisitUid = visit.VisitUid;
            procedure.Code = code;
            procedure.Name = name;
            procedure.ReimbursementRuleDiagnosis = breaksRule;
            procedure.ReimbursementRuleOverride = overridden;
            procedure.IsDelete = deleted;
            // A diagnosis row is tied to its procedure only through VisitProcedureUid. Without
            // one, the procedure counts as lacking a diagnosis.
            if (withDiagnosis)
                new VisitProcedureDiagnosisFactory(visit.Context).CreateObject().VisitProcedureUid = procedure.VisitProcedureUid;
        }
    }
}
