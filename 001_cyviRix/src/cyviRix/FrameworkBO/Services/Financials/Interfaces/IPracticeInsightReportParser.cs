/*
 * Declares parsing of one report file, named by the caller, for a clearinghouse and an inserted
 * record, returning a string.
 */
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.TransactionPortal;
using System;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IPracticeInsightReportParser
    {
        string ParseReportFile(string fileName, Guid ClaimClearinghouseUid, Guid insertedGuid, Neo.Core.ObjectContext rptOC);
    }
}
