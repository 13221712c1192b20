namespace cyviRix.FrameworkBO.InteliChart
{
    /// <summary>
    /// Names of system parameters and fixed values for the InteliChart patient portal link. The
    /// strings are lookup keys, so renaming one breaks lookups of values already stored under the
    /// old key.
    /// </summary>
    public static class InteliChartConfigConstants
    {
        /// <summary>
        /// Row limit used when the ResultSetLimit parameter gives none.
        /// </summary>
        public const int ResultSetLimit_Default = 1000;
        /// <summary>
        /// Licensing product code compared as an exact string. Keep it unchanged.
        /// </summary>
        public const string InteliChartLicensingProductCode = "540074";
        
        /// <summary>
        /// Relative route for portal callbacks. It has no leading slash, so it is joined to a base
        /// address.
        /// </summary>
        public const string CallbackPageRoute = "api/v1/intelichart/callback";

        /// <summary>
        /// Parameter to set a result set ResultSetLimit per page to Unlimit
        /// </summary>
        public const string ResultSetUnlimited = "InteliChart IcMessageLog Result UnLimit";

        /// <summary>
        /// Parameter holding the message log row limit per page. ResultSetLimit_Default applies
        /// when it is absent.
        /// </summary>
        public const string ResultSetLimit = "InteliChart IcMessageLog Result Limit";

        /// <summary>
        /// The keys use different separators (spaces, underscores, dots) and different casing of
        /// InteliChart. Each must match the stored name exactly.
        /// </summary>
        public const string AuthenticationParameterName = "InteliChart_AuthTokenAddress";

        public const string BaseUrlParameterName = "InteliChart_BaseURL";
        
        public const string VendorIdParameterName = "InteliChart_VendorID";

        /// <summary>
        /// Number of days message log rows are kept.
        /// </summary>
        public const string MessageLogRetentionDaysParameterName = "InteliChart_MessageLog_Retention_Days";
        /// <summary>
        /// Number of days billing request queue rows are kept.
        /// </summary>
        public const string BillingRequestQueueRetentionDaysParameterName = "InteliChart.BillingRequestQueueRetentionDays";
        /// <summary>
        /// Upper bound on billing requests handled in a single run.
        /// </summary>
        public const string MaxBillingRequestsPerRunParameterName = "Intelichart.MaxBillingRequestsPerRun";

        /// <summary>
        /// Boolean 1/0
        /// </summary>
        public const string IsSubscribed = "InteliChart.IsSubscribed";
        /// <summary>
        /// Holds the same key as RequiresSubscribeUpdateParameterName, so both constants read and
        /// write the same setting.
        /// </summary>
        public const string RequiresSubscribeUpdate = "InteliChart.RequiresSubscribeUpdate";

        /// <summary>
        /// LPP
        /// </summary>
        public const string SentUserNameLpp = "InteliChart.SentUsername";

        /// <summary>
        /// LPP
        /// </summary>
        public const string PasswordLpp = "Intelichart.Password";

        /// <summary>
        /// Day window for visits, counted back from the current date.
        /// </summary>
        public const string VisitDaysPriorParameterName = "InteliChart Visit Days Prior";
        /// <summary>
        /// Period after which portal credentials are reset.
        /// </summary>
        public const string CredentialResetPeriodParameterName = "InteliChart.CredentialResetPeriod";

        /// <summary>
        /// LPP
        /// </summary>
        public const string SentBaseUrlParameterName = "InteliChart.SentBaseUrl";
        
        /// <summary>
        /// LPP
        /// </summary>
        public const string UsernameParameterName = "Intelichart.Username";
        public const string RequiresSubscribeUpdateParameterName = "InteliChart.RequiresSubscribeUpdate";
        /// <summary>
        /// Setting that pauses the portal link.
        /// </summary>
        public const string PauseParameterName = "InteliChart Paused";
        
        /// <summary>
        /// Boolean 1/0
        /// </summary>
        public const string MessageLogIncludeRawReturnParameterName = "InteliChart.MessageLog.IncludeRawReturn";
        /// <summary>
        /// Boolean 1/0
        /// </summary>
        public const string MessageLogIncludeRawSendParameterName = "InteliChart.MessageLog.IncludeRawSend";
        /// <summary>
        /// Largest raw return text kept in the message log.
        /// </summary>
        public const string MessageLogRawReturnMaxLengthParameterName = "InteliChart.MessageLog.RawReturnMaxLength";
        /// <summary>
        /// Used to cut string off if it's over the max, but it's also nice for viewing a raw return/send message.  
        ///     Set to 0 to disable.
        /// </summary>
        public const string MessageLogRawReturnTrailingMaxLengthParameterName = "InteliChart.MessageLog.RawReturnTrailingMaxLength";
        /// <summary>
        /// Largest raw send text kept in the message log. It pairs with the trailing length
        /// constant below it.
        /// </summary>
        public const string MessageLogRawSendMaxLengthParameterName = "InteliChart.MessageLog.RawSendMaxLength";
        /// <see cref="MessageLogRawReturnTrailingMaxLengthParameterName"/>
        public const string MessageLogRawSendTrailingMaxLengthParameterName = "InteliChart.MessageLog.RawSendTrailingMaxLength";
        /// <summary>
        /// Most payloads sent in one pass.
        /// </summary>
        public const string PayloadsMaxSendLimitParameterName = "InteliChart.Payloads.MaxSendLimit";
        /// <summary>
        /// Timeout in seconds for the payload query.
        /// </summary>
        public const string PayloadQueryTimeoutInSecondsParameterName = "InteliChart.Payloads.QueryTimeoutInSeconds";

        /// <summary>
        /// Parameter mapping subjects (of portal messages) to message subtypes when the portal message response is processed.  Matching is exact.  Spaces are not trimmed.  Controller parsing remain subject to trims.
        /// </summary>
        public const string MessageSubjectToSubtypeMappingParameterName = "InteliChart.Message.SubjectToSubtypeMapping";
        /// <summary>
        /// Day window for patients, counted back from the current date.
        /// </summary>
        public const string PatientDaysPriorParameterName = "InteliChart Patient Days Prior";
        public const string ClientIdParameterName = "InteliChart.ClientId";
        /// <summary>
        /// Second client identifier, read separately from ClientId.
        /// </summary>
        public const string DralanoClientIdParameterName = "InteliChart.DralanoClientId";
        /// <summary>
        /// Setting that controls whether messages to patients are resent as priority tasks.
        /// </summary>
        public const string ResendMessageToPatientWithPriorityParameterName = "InteliChart_ResendMessageToPatientWithPriority";
        public const string ResendDeleteMessageWithPriorityParameterName = "InteliChart_ResendDeleteMessageWithPriority";

        #region Website Constants
        /// <summary>
        /// Payment widget settings used by the portal website.
        /// </summary>
        public const string EasyPayAuthenticateAccountCode = "EasyPay AuthenticateAccountCode";
        public const string EasyPayWebWidgetMerchId = "EasyPay WebWidgetMerchId";
        public const string CreditCardPaymentProcessingParameterName = "EasyPay EnableCreditCardProcessing";
        /// <summary>
        /// Setting that turns on bill pay in the portal.
        /// </summary>
        public const string BillPayEnabled = "Intelichart.BillPay";
        #endregion

        /// <summary>
        /// Recipients of portal payment error messages.
        /// </summary>
        public const string PortalPaymentErrorMessageRecipients = "InteliChart.BillPay.ErrorMessage.Recipients";
    }
}
