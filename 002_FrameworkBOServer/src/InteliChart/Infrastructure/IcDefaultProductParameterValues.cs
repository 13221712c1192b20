/*
 * Supplies a fixed table of default product parameter values keyed by parameter name. Each entry
 * sets exactly one of BoolValue, IntValue or StringValue and leaves the other two null, so a
 * reader must take the field that matches the parameter's kind.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Infrastructure;

public static class IcDefaultProductParameterValues
{
    /// <summary>
    /// Static, mutable and shared by the whole process. Lookups use the default case-sensitive
    /// string comparer, so a key must match exactly, including
    /// 'Intelichart.MaxBillingRequestsPerRun', whose casing differs from the other InteliChart
    /// keys. The six MessageLog keys are the ones IcMessageLogPayloadConfig reads, and the
    /// recipients entry holds a Guid in its string form rather than the Guid itself.
    /// </summary>
    public static readonly Dictionary<string, ProductParameterValues> Values = new()
    {
        {
            "InteliChart.MessageLog.IncludeRawReturn", new ProductParameterValues { BoolValue = true, IntValue = null, StringValue = null }
        },
        {
            "InteliChart.MessageLog.IncludeRawSend", new ProductParameterValues { BoolValue = true, IntValue = null, StringValue = null }
        },
        {
            "InteliChart.MessageLog.RawReturnMaxLength", new ProductParameterValues { IntValue = 4000, BoolValue = null, StringValue = null }
        },
        {
            "InteliChart.MessageLog.RawReturnTrailingMaxLength", new ProductParameterValues { IntValue = 300, BoolValue = null, StringValue = null }
        },
        {
            "InteliChart.MessageLog.RawSendMaxLength", new ProductParameterValues { IntValue = 2000, BoolValue = null, StringValue = null }
        },
        {
            "InteliChart.MessageLog.RawSendTrailingMaxLength", new ProductParameterValues { IntValue = 300, BoolValue = null, StringValue = null }
        },
        {
            "InteliChart.Payloads.MaxSendLimit", new ProductParameterValues { IntValue = 25000, BoolValue = null, StringValue = null }
        },
        {
            "InteliChart.Payloads.QueryTimeoutInSeconds", new ProductParameterValues { IntValue = 300, BoolValue = null, StringValue = null }
        },
        {
            "EasyPay AuthenticateAccountCode", new ProductParameterValues { IntValue = null, BoolValue = null, StringValue = "YOUR_ACCOUNT_CODE" }
        },
        {
            "EasyPay WebWidgetMerchId", new ProductParameterValues { IntValue = null, BoolValue = null, StringValue = "1" }
        },
        {
            "InteliChart.BillPay.ErrorMessage.Recipients", new ProductParameterValues { IntValue= null, BoolValue = null, StringValue = SystemGuid.USERGROUP_BILLERS.ToString() }
        },
        {
            "Intelichart.MaxBillingRequestsPerRun", new ProductParameterValues { IntValue = 20, BoolValue = null, StringValue = null }
        },
        {
            "InteliChart.BillingRequestQueueRetentionDays", new ProductParameterValues { IntValue = 90, BoolValue = null, StringValue = null }
        }
    };
}
