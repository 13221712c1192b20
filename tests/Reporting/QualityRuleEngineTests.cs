/*
 * Checks the visit rule engine that matches quality-measure rule lists against one visit. Helper
 * methods seed visits in one context, either with a coded diagnosis and procedure or with a dated
 * active problem on the patient. After the save, a sibling context loads each visit. A rule list
 * built in code is run through PreformRule with additional codes turned off, and the outcome is
 * compared for each visit.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.Util.PQRI;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Reporting
{
    [Collection("Start")]
    public class QualityRuleEngineTests
    {
        [Fact]
        public void MeasureRulesMatchTheVisitsDiagnosisAndPerformedProcedureByCodeRanges()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                // The second and third visits each differ from the first, matching visit in one
                // thing: the second's procedure is only ordered, and the third's diagnosis is
                // outside the ICD-9 ranges.
                Guid withVisit = Visit(context, "250.02", "99213", performed: true);
                Guid orderedOnly = Visit(context, "250.02", "99213", performed: false);
                Guid otherDx = Visit(context, "401.9", "99213", performed: true);
                context.SaveChanges();

                var reader = context.CreateSiblingContext();
                Assert.True(Qualifies(reader, withVisit));
                // The ordered-only visit is rejected even though its diagnosis and CPT code both
                // fall in range, so the procedure rule counts only performed procedures.
                Assert.False(Qualifies(reader, orderedOnly));
                Assert.False(Qualifies(reader, otherDx));
            }
        }

        [Fact]
        public void AnActiveProblemCountsOnlyForVisitsOnOrAfterTheDayItWasActivated()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                // Both visits fall on the same date and differ only in when the problem became
                // active: before the visit counts, after it does not.
                Guid activeBefore = ProblemVisit(context, new DateTime(2026, 2, 1), new DateTime(2026, 1, 10));
                Guid activeAfter = ProblemVisit(context, new DateTime(2026, 2, 1), new DateTime(2026, 3, 10));
                context.SaveChanges();

                var reader = context.CreateSiblingContext();
                Assert.True(QualifiesByProblem(reader, activeBefore));
                Assert.False(QualifiesByProblem(reader, activeAfter));
            }
        }

        /// <summary>
        /// Uses the ICD9Code data type rather than VisitICD9Code, and ProblemVisit seeds no visit
        /// diagnosis, so only the patient's active problem can satisfy the rule.
        /// </summary>
        static bool QualifiesByProblem(ObjectContext context, Guid visitUid)
        {
            var rules = new VisitRuleEngineItemList();
            rules.Add(new VisitRuleEngineItem(VisitRuleEngineOperative.And, VisitRuleEngineDataType.ICD9Code, "250.00-250.93", 1));
            return new VisitRuleEngine(rules, new VisitFactory(context).FindObject(visitUid)) { UseAdditionalCodes = false }.PreformRule();
        }

        static Guid ProblemVisit(ObjectContext context, DateTime visitDate, DateTime problemActiveDate)
        {
            Guid visitUid = Guid.NewGuid(), patientUid = Guid.NewGuid();
            // The patient's Uid is also used as its person Uid.
            context.CreateObject<Patient>(patientUid).PersonUid = patientUid;
            var visit = context.CreateObject<Visit>(visitUid);
            visit.VisitUid = visitUid;
            visit.PatientUid = patientUid;
            visit.VisitDate = visitDate;
            var problem = context.CreateObject<PatientProblemDiagnosisHistory>(Guid.NewGuid());
            problem.PatientUid = patientUid;
            problem.Code9 = "250.02";
            problem.IsActive = true;
            problem.ActiveDate = problemActiveDate;
            return visitUid;
        }

        static bool Qualifies(ObjectContext context, Guid visitUid)
        {
            var rules = new VisitRuleEngineItemList();
            // Code lists accept both ranges and single codes, separated by semicolons or commas.
            // For example, 99213 falls in 99211-99215 and 250.02 falls in 250.00-250.93.
            rules.Add(new VisitRuleEngineItem(VisitRuleEngineOperative.And, VisitRuleEngineDataType.VisitICD9Code, "250.00-250.93; 357.2", 1));
            rules.Add(new VisitRuleEngineItem(VisitRuleEngineOperative.Or, VisitRuleEngineDataType.VisitCPTCodeSP, "99201-99205, 99211-99215", 2));
            return new VisitRuleEngine(rules, new VisitFactory(context).FindObject(visitUid)) { UseAdditionalCodes = false }.PreformRule();
        }

        /// <summary>
        /// Each call creates its own diagnosis and procedure list rows, so no two seeded visits
        /// share list rows.
        /// </summary>
        static Guid Visit(ObjectContext context, string code9, string cpt, bool performed)
        {
            Guid visitUid = Guid.NewGuid(), dxUid = Guid.NewGuid(), procedureUid = Guid.NewGuid();
            context.CreateObject<Visit>(visitUid).VisitUid = visitUid;
            var dx = context.CreateObject<ListDiagnosis>(dxUid);
            dx.ListDiagnosisUid = dxUid;
            dx.Code9 = code9;
            var visitDiagnosis = context.CreateObject<VisitDiagnosis>(Guid.NewGuid());
            visitDiagnosis.VisitUid = visitUid;
            visitDiagnosis.Diagnosis = dx;
            var procedure = context.CreateObject<ListProcedure>(procedureUid);
            procedure.ProcedureUid = procedureUid;
            procedure.Code = cpt;
            var visitProcedure = context.CreateObject<VisitProcedure>(Guid.NewGuid());
            visitProcedure.VisitUid = visitUid;
            visitProcedure.Procedure = procedure;
            // This flag alone separates a qualifying visit from an ordered-only one.
            visitProcedure.IsPerformed = performed;
            return visitUid;
        }
    }
}
