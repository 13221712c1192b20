/*
 * Decides which Chronic Care Management procedure codes a month's care time qualifies for and
 * writes them onto a financial note. Each rule class tests staff (approved) minutes, provider
 * minutes, the complexity flag and the bill month, and sets Applies and Units in fields held by
 * its base class. Several rules also read the Applies state of the other rules in the shared list,
 * so the evaluation order in Review matters. Review runs every rule once and fetches the active
 * ListProcedure records for the qualifying codes. Only when every code is found does it replace
 * the note's procedure list and apply modifier rules; otherwise it reports the missing codes in
 * msg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Neo.Core;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject;
namespace cyviRix.FrameworkBO.Services.PatientCareManagement
{
    /// <summary>
    /// Non-complex extra-time rule for bill months before the cutoff parsed in CheckRule; CCM_99439
    /// repeats the same test for months on or after that cutoff.
    /// </summary>
    public class CCM_G2058 : CCMReviewProcedureRule, ICCMReviewProcedureRule
    {
        public CCM_G2058()
            :base("G2058",1)
        {
                
        }
        public bool CheckRule(bool isComplex, int approvedMinutes, int providerMinutes, List<ICCMReviewProcedureRule> ccmRules,DateTime billMonth)
        {
            // Applies is cleared when the note is complex, or when any rule in the list that is
            // complex, or coded 99487, 99489 or 99491, already applies. During Review the rules
            // ahead of this one in the list have already been evaluated, so their results drive
            // this test.
            if (!isComplex && ccmRules.FindIndex(x => x.IsComplex && x.Applies) < 0 && ccmRules.FindIndex(x => x.Code == "99487" && x.Applies) < 0 && ccmRules.FindIndex(x => x.Code == "99489" && x.Applies) < 0 && ccmRules.FindIndex(x => x.Code == "99491" && x.Applies) < 0)
            {
                if(approvedMinutes >= 40)
                {
                    if(billMonth.Date < DateTime.Parse("01/01/2021"))
                    {
                        applies = true;
                        // Units are the whole 20-minute blocks minus the first, capped at 2: 45
                        // minutes gives 2 blocks and 1 unit, 75 gives 3 blocks and 2 units, and
                        // 100 gives 5 blocks, reduced to 4 and capped at 2.
                        int intUnits = approvedMinutes / 20;
                        if(intUnits > 1)
                        {
                            intUnits -= 1;
                            if(intUnits > 2)
                                intUnits = 2;
                            units = intUnits;
                        }
                    }
                }
            }
            else
                applies = false;
            return applies;
        }
        /// <summary>
        /// These read-only properties expose the state set by the base constructor and by
        /// CheckRule, which Review and the other rules read.
        /// </summary>
        public string Code
        {
            get { return code; }
        }
        public int Units
        {
            get { return units; }
        }
        public bool IsComplex
        {
            get { return isComplex; }
        }
        public bool Applies
        {
            get { return applies; }
        }
    }
    public class CCM_99439 : CCMReviewProcedureRule, ICCMReviewProcedureRule
    {
        public CCM_99439()
            :base("99439",1)
        {
                
        }
        public bool CheckRule(bool isComplex, int approvedMinutes, int providerMinutes, List<ICCMReviewProcedureRule> ccmRules,DateTime billMonth)
        {
            if (!isComplex && ccmRules.FindIndex(x => x.IsComplex && x.Applies) < 0 && ccmRules.FindIndex(x => x.Code == "99487" && x.Applies) < 0 && ccmRules.FindIndex(x => x.Code == "99489" && x.Applies) < 0 && ccmRules.FindIndex(x => x.Code == "99491" && x.Applies) < 0)
            {
                if (approvedMinutes >= 40)
                {
                    // Same test as CCM_G2058, but for bill months on or after the cutoff, so
                    // CheckRule can switch on only one of the two for a given month.
                    if(billMonth.Date >= DateTime.Parse("01/01/2021"))
                    {
                        applies = true;
                        int intUnits = approvedMinutes / 20;
                        if (intUnits > 1)
                        {
                            intUnits -= 1;
                            if (intUnits > 2)
                                intUnits = 2;
                            units = intUnits;
                        }
                    }
                }
            }
            else
                applies = false;
            return applies;
        }
        public string Code
        {
            get { return code; }
        }
        public int Units
        {
            get { return units; }
        }
        public bool IsComplex
        {
            get { return isComplex; }
        }
        public bool Applies
        {
            get { return applies; }
        }
    }
    public class CCM_99491 : CCMReviewProcedureRule, ICCMReviewProcedureRule
    {
        public CCM_99491()
            : base("99491",1)
        {

        }
        public bool CheckRule(bool isComplex, int approvedMinutes, int providerMinutes, List<ICCMReviewProcedureRule> ccmRules, DateTime billMonth)
        {
            // Provider minutes alone decide this code: 30 or more sets Applies when no complex
            // rule applies yet. A complex note or zero provider minutes leaves Applies untouched.
            if(!isComplex && providerMinutes > 0)
            {
                if (ccmRules.FindIndex(x => x.IsComplex && x.Applies) < 0)
                {
                    if (providerMinutes >= 30)
                    {
                        applies = true;
                    }
                }
                else
                    applies = false;
            }
            return applies;
        }
        public string Code
        {
            get { return code; }
        }
        public int Units
        {
            get { return units; }
        }
        public bool IsComplex
        {
            get { return isComplex; }
        }
        public bool Applies
        {
            get { return applies; }
        }
    }
    public class CCM_99487 : CCMReviewProcedureRule, ICCMReviewProcedureRule
    {
        public CCM_99487()
            : base("99487",1)
        {

        }
        public bool CheckRule(bool isComplex, int approvedMinutes, int providerMinutes, List<ICCMReviewProcedureRule> rules, DateTime billMonth)
        {
            // Only a complex note with some staff time is judged here: 60 or more minutes sets
            // Applies, 1 to 59 clears it, and zero minutes leaves it as it was.
            if (isComplex && approvedMinutes > 0)
                applies = (approvedMinutes >= 60) ? true : false;
            return applies;
        }
        public string Code
        {
            get { return code; }
        }
        public int Units
        {
            get { return units; }
        }
        public bool IsComplex
        {
            get { return isComplex; }
        }
        public bool Applies
        {
            get { return applies; }
        }
    }
    public class CCM_99489 : CCMReviewProcedureRule, ICCMReviewProcedureRule
    {
        public CCM_99489()
            : base("99489",1)
        {

        }
        public bool CheckRule(bool isComplex, int approvedMinutes, int providerMinutes, List<ICCMReviewProcedureRule> rules, DateTime billMonth)
        {
            if (isComplex && approvedMinutes >=90)
            {
                // Units count the whole 30-minute blocks beyond the first two: 90 minutes gives 3
                // blocks and 1 unit, and 125 gives 4 blocks and 2 units.
                int intUnits =(int) approvedMinutes / 30;
                if (intUnits > 2)
                {
                    intUnits -= 2;
                    applies = true;
                    units = intUnits;
                }
            }
            return applies;
        }
        public string Code
        {
            get { return code; }
        }
        public int Units
        {
            get { return units; }
        }
        public bool IsComplex
        {
            get { return isComplex; }
        }
        public bool Applies
        {
            get { return applies; }
        }
    }
    public class CCMReviewProcedureRuleProcessor
    {
        /// <summary>
        /// Returns true only when at least one code qualifies and every qualifying code resolves to
        /// an active ListProcedure. msg stays empty on success and gives the reason otherwise, and
        /// the note is changed only on success.
        /// </summary>
        public bool Review(ObjectContext oc, bool isComplex,int staffMinutes, int providerMinutes, CCMCPOFinancialNote financialNote,DateTime billMonth, out string msg)
        {
            List<ICCMReviewProcedureRule> ccmRules = new List<ICCMReviewProcedureRule>();
            List<string> applicableRules = new List<string>();
            bool success = false;
            msg = string.Empty;
            StringBuilder msgBuilder = new StringBuilder();
            PatientFactory patFactory = new PatientFactory(oc);
            Patient pat = patFactory.FindObject(financialNote.PatientUid);
            // The order of these additions is the order in which CheckRule runs. The non-complex
            // extra-time rules depend on it, because they read the Applies state of the rules
            // already evaluated.
            ccmRules.Add(new CCM_99490());
            ccmRules.Add(new CCM_99491());
            ccmRules.Add(new CCM_G2058());
            ccmRules.Add(new CCM_99439());
            ccmRules.Add(new CCM_99487());
            ccmRules.Add(new CCM_99489());
            if (isComplex)
            {
                // A complex note falls back to non-complex when either minute count is between 1
                // and 59, for example 45 staff minutes with 70 provider minutes. A count of zero
                // does not trigger the fallback.
                if ((staffMinutes > 0 && staffMinutes < 60) || (providerMinutes > 0 && providerMinutes < 60))
                    isComplex = false;
            }
            foreach(ICCMReviewProcedureRule rule in ccmRules)
            {
                // Staff minutes are passed as the approved minutes that each rule tests, and every
                // rule gets the same shared list.
                if (rule.CheckRule(isComplex, staffMinutes, providerMinutes, ccmRules, billMonth))
                    applicableRules.Add(rule.Code);
            }
            if(applicableRules.Count >0)
            {
                StringBuilder qualifier = new StringBuilder();
                int index = 0;
                List<string> qualParams = new List<string>();
                foreach(string code in applicableRules)
                {
                    // Builds one term per code joined by OR, so two codes give "Code={0} AND
                    // Inactive=0 OR Code={1} AND Inactive=0", with the codes passed separately as
                    // parameters.
                    qualifier.Append("Code={" + index.ToString() + "} AND Inactive=0");
                    qualParams.Add(code);
                    if (applicableRules.Count > 1 && index < applicableRules.Count - 1)
                        qualifier.Append(" OR ");
                    index++;
                }
                if(qualifier.Length > 0)
                {
                    oc.UnMarkAsLoaded(typeof(ListProcedure));
                    FetchSpecification<ListProcedure> fetchSpec = new FetchSpecification<ListProcedure>(oc);
                    fetchSpec.Qualifier = Qualifier.Format(qualifier.ToString(), qualParams.ToArray());
                    IEntityObjectList<ListProcedure> procedures = fetchSpec.GetObjects(false);
                    // Records are grouped by code so that a code with several active records
                    // counts once; success needs the distinct count to equal the number of
                    // qualifying codes.
                    int distinctCount = (procedures != null) ? procedures.GroupBy(procedure => procedure.Code).Select(grp => grp.First()).Count() : 0;
                    success = (procedures != null) && (distinctCount == applicableRules.Count);
                    if (success)
                    {
                        SortedDictionary<int, IFinancialNoteProcedure> procedureList = new SortedDictionary<int, IFinancialNoteProcedure>();
                        int index2 = 0;
                        foreach(ListProcedure procedure in procedures)
                        {
                            // Each fetched record takes its unit count from the matching rule.
                            // Keys follow fetch order, so a code with several records adds one
                            // procedure per record.
                            ICCMReviewProcedureRule rule = ccmRules.Find(x => x.Code == procedure.Code);
                            if(rule != null)
                            {
                                CCMCPOFinancialNoteProcedure procedureClone = new CCMCPOFinancialNoteProcedure(financialNote, procedure, financialNote.DiagnosisList.Count, 0, rule.Units);
                                // The charge date is derived from the bill month through the
                                // utility rather than taken from the procedure.
                                procedureClone.ChargeDate = (NeoDate)CCMCPOFinancialNoteUtility.CalculateServiceDate(billMonth);
                                procedureList.Add(index2++, procedureClone);
                            }
                        }
                        // The whole existing procedure list is replaced, and the modifier rules
                        // run only after the new list is in place.
                        financialNote.ProcedureList = procedureList;
                        CCMCPOFinancialNoteUtility.ApplyProcedureModifierRules(oc, financialNote);
                    }
                    else
                    {
                        foreach(string code in applicableRules)
                        {
                            // A code is reported when nothing was fetched or when no fetched
                            // record carries that code.
                            if(procedures == null || (procedures != null && procedures.FindFirst("Code={0}", new object[] { code }) == null))
                            {
                                msgBuilder.Append(code);
                                msgBuilder.Append(", ");
                            }
                        }
                        // Drops the trailing comma and space left by the loop.
                        msgBuilder.Remove(msgBuilder.Length - 2, 2);
                        msg = "The following Chronic Care Management procedure code(s) are either undefined or inactive: " + msgBuilder;
                    }
                }
            }
            else
                msg = "No procedure codes were generated based on the current time spent";
            return success;
        }
    }

}
