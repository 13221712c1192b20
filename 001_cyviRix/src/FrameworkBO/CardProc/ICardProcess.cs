#pragma warning disable 1591

namespace FrameworkBO.CardProc {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CardProc.ICardProcess")]
    public interface ICardProcess {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Authenticate", ReplyAction="http://tempuri.org/ICardProcess/AuthenticateResponse")]
        api_AuthResponse Authenticate(string AcctCode, string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Authenticate", ReplyAction="http://tempuri.org/ICardProcess/AuthenticateResponse")]
        System.Threading.Tasks.Task<api_AuthResponse> AuthenticateAsync(string AcctCode, string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/VTAuthenticate", ReplyAction="http://tempuri.org/ICardProcess/VTAuthenticateResponse")]
        api_VTauthResponse VTAuthenticate(string UserName, string Password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/VTAuthenticate", ReplyAction="http://tempuri.org/ICardProcess/VTAuthenticateResponse")]
        System.Threading.Tasks.Task<api_VTauthResponse> VTAuthenticateAsync(string UserName, string Password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACHConsentAnnual_ProcPayment", ReplyAction="http://tempuri.org/ICardProcess/ACHConsentAnnual_ProcPaymentResponse")]
        api_ACHSaleResponse ACHConsentAnnual_ProcPayment(string SessKey, int ConsentID, decimal ProcessAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACHConsentAnnual_ProcPayment", ReplyAction="http://tempuri.org/ICardProcess/ACHConsentAnnual_ProcPaymentResponse")]
        System.Threading.Tasks.Task<api_ACHSaleResponse> ACHConsentAnnual_ProcPaymentAsync(string SessKey, int ConsentID, decimal ProcessAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACHConsentAnnual_ProcPayment_Alt", ReplyAction="http://tempuri.org/ICardProcess/ACHConsentAnnual_ProcPayment_AltResponse")]
        api_ACHSaleResponse ACHConsentAnnual_ProcPayment_Alt(string SessKey, int ConsentID, decimal ProcessAmount, int AlternateMerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACHConsentAnnual_ProcPayment_Alt", ReplyAction="http://tempuri.org/ICardProcess/ACHConsentAnnual_ProcPayment_AltResponse")]
        System.Threading.Tasks.Task<api_ACHSaleResponse> ACHConsentAnnual_ProcPayment_AltAsync(string SessKey, int ConsentID, decimal ProcessAmount, int AlternateMerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACHTransaction_Void", ReplyAction="http://tempuri.org/ICardProcess/ACHTransaction_VoidResponse")]
        api_ACHVoidResponse ACHTransaction_Void(string Sesskey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACHTransaction_Void", ReplyAction="http://tempuri.org/ICardProcess/ACHTransaction_VoidResponse")]
        System.Threading.Tasks.Task<api_ACHVoidResponse> ACHTransaction_VoidAsync(string Sesskey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACH_ApplyCredit", ReplyAction="http://tempuri.org/ICardProcess/ACH_ApplyCreditResponse")]
        api_ACH_TransactionCreditResponse ACH_ApplyCredit(string SessKey, int TxID, decimal CreditAmout);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACH_ApplyCredit", ReplyAction="http://tempuri.org/ICardProcess/ACH_ApplyCreditResponse")]
        System.Threading.Tasks.Task<api_ACH_TransactionCreditResponse> ACH_ApplyCreditAsync(string SessKey, int TxID, decimal CreditAmout);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACHTransaction_Query", ReplyAction="http://tempuri.org/ICardProcess/ACHTransaction_QueryResponse")]
        api_ACHTransactionQryResponse ACHTransaction_Query(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ACHTransaction_Query", ReplyAction="http://tempuri.org/ICardProcess/ACHTransaction_QueryResponse")]
        System.Threading.Tasks.Task<api_ACHTransactionQryResponse> ACHTransaction_QueryAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Create", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_CreateResponse")]
        api_RecurConsentCreateResponse ConsentRecurring_Create(string SessKey, api_CardInfo2 ccCardInfo, api_ConsentRecurringCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Create", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_CreateResponse")]
        System.Threading.Tasks.Task<api_RecurConsentCreateResponse> ConsentRecurring_CreateAsync(string SessKey, api_CardInfo2 ccCardInfo, api_ConsentRecurringCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Create2", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_Create2Response")]
        api_RecurConsentCreateResponse ConsentRecurring_Create2(string SessKey, api_CardInfo2 ccCardInfo, api_ConsentRecurringCreator2 ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Create2", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_Create2Response")]
        System.Threading.Tasks.Task<api_RecurConsentCreateResponse> ConsentRecurring_Create2Async(string SessKey, api_CardInfo2 ccCardInfo, api_ConsentRecurringCreator2 ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardSale_Composite", ReplyAction="http://tempuri.org/ICardProcess/CreditCardSale_CompositeResponse")]
        api_CCSaleResponse CreditCardSale_Composite(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardSale_Composite", ReplyAction="http://tempuri.org/ICardProcess/CreditCardSale_CompositeResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardSale_CompositeAsync(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Composite", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_CompositeResponse")]
        api_ConsentCreateResponse ConsentAnnual_Composite(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_ConsentAnnualCreator ConsentCreator);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Composite", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_CompositeResponse")]
        System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentAnnual_CompositeAsync(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_ConsentAnnualCreator ConsentCreator);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Composite", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_CompositeResponse")]
        api_RecurConsentCreateResponse ConsentRecurring_Composite(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_ConsentRecurringCreator2 ConsentCreator);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Composite", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_CompositeResponse")]
        System.Threading.Tasks.Task<api_RecurConsentCreateResponse> ConsentRecurring_CompositeAsync(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_ConsentRecurringCreator2 ConsentCreator);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardSale_CardPresent", ReplyAction="http://tempuri.org/ICardProcess/CreditCardSale_CardPresentResponse")]
        api_CCSaleResponse CreditCardSale_CardPresent(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardSale_CardPresent", ReplyAction="http://tempuri.org/ICardProcess/CreditCardSale_CardPresentResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardSale_CardPresentAsync(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardSale_EMV", ReplyAction="http://tempuri.org/ICardProcess/CreditCardSale_EMVResponse")]
        api_CCSaleResponse CreditCardSale_EMV(string SessKey, string Track, string EmvTags, api_EmvReceipt RecTags, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardSale_EMV", ReplyAction="http://tempuri.org/ICardProcess/CreditCardSale_EMVResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardSale_EMVAsync(string SessKey, string Track, string EmvTags, api_EmvReceipt RecTags, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardSale_Manual", ReplyAction="http://tempuri.org/ICardProcess/CreditCardSale_ManualResponse")]
        api_CCSaleResponse CreditCardSale_Manual(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardSale_Manual", ReplyAction="http://tempuri.org/ICardProcess/CreditCardSale_ManualResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardSale_ManualAsync(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardAuthOnly_CardPresent", ReplyAction="http://tempuri.org/ICardProcess/CreditCardAuthOnly_CardPresentResponse")]
        api_CCSaleResponse CreditCardAuthOnly_CardPresent(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardAuthOnly_CardPresent", ReplyAction="http://tempuri.org/ICardProcess/CreditCardAuthOnly_CardPresentResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardAuthOnly_CardPresentAsync(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardAuthOnly_Manual", ReplyAction="http://tempuri.org/ICardProcess/CreditCardAuthOnly_ManualResponse")]
        api_CCSaleResponse CreditCardAuthOnly_Manual(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardAuthOnly_Manual", ReplyAction="http://tempuri.org/ICardProcess/CreditCardAuthOnly_ManualResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardAuthOnly_ManualAsync(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Create_CP", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_Create_CPResponse")]
        api_ConsentCreateResponse ConsentAnnual_Create_CP(string SessKey, string Track, api_ConsentAnnualCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Create_CP", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_Create_CPResponse")]
        System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentAnnual_Create_CPAsync(string SessKey, string Track, api_ConsentAnnualCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Create_MAN", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_Create_MANResponse")]
        api_ConsentCreateResponse ConsentAnnual_Create_MAN(string SessKey, api_CardInfo ccCardInfo, api_ConsentAnnualCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Create_MAN", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_Create_MANResponse")]
        System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentAnnual_Create_MANAsync(string SessKey, api_CardInfo ccCardInfo, api_ConsentAnnualCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Query", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_QueryResponse")]
        api_ConsentAnnualQryResponse ConsentAnnual_Query(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Query", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_QueryResponse")]
        System.Threading.Tasks.Task<api_ConsentAnnualQryResponse> ConsentAnnual_QueryAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Stats", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_StatsResponse")]
        api_ConsentAnnualStatsResponse ConsentAnnual_Stats(string SessKey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Stats", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_StatsResponse")]
        System.Threading.Tasks.Task<api_ConsentAnnualStatsResponse> ConsentAnnual_StatsAsync(string SessKey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_FullDetail", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_FullDetailResponse")]
        api_ConsentAnnualFullDetailResponse ConsentAnnual_FullDetail(string SessKey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_FullDetail", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_FullDetailResponse")]
        System.Threading.Tasks.Task<api_ConsentAnnualFullDetailResponse> ConsentAnnual_FullDetailAsync(string SessKey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_ProcPayment", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_ProcPaymentResponse")]
        api_CCSaleResponse ConsentAnnual_ProcPayment(string SessKey, int ConsentID, decimal ProcessAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_ProcPayment", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_ProcPaymentResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> ConsentAnnual_ProcPaymentAsync(string SessKey, int ConsentID, decimal ProcessAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_ProcPayment_Alt", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_ProcPayment_AltResponse")]
        api_CCSaleResponse ConsentAnnual_ProcPayment_Alt(string SessKey, int ConsentID, decimal ProcessAmount, int AlternateMerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_ProcPayment_Alt", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_ProcPayment_AltResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> ConsentAnnual_ProcPayment_AltAsync(string SessKey, int ConsentID, decimal ProcessAmount, int AlternateMerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Transaction_Query", ReplyAction="http://tempuri.org/ICardProcess/Transaction_QueryResponse")]
        api_TransactionQryResponse Transaction_Query(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Transaction_Query", ReplyAction="http://tempuri.org/ICardProcess/Transaction_QueryResponse")]
        System.Threading.Tasks.Task<api_TransactionQryResponse> Transaction_QueryAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Enum_Query", ReplyAction="http://tempuri.org/ICardProcess/Enum_QueryResponse")]
        api_EnumQryResponse Enum_Query(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Enum_Query", ReplyAction="http://tempuri.org/ICardProcess/Enum_QueryResponse")]
        System.Threading.Tasks.Task<api_EnumQryResponse> Enum_QueryAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Enum_QueryLodging", ReplyAction="http://tempuri.org/ICardProcess/Enum_QueryLodgingResponse")]
        api_EnumQryResponse Enum_QueryLodging(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Enum_QueryLodging", ReplyAction="http://tempuri.org/ICardProcess/Enum_QueryLodgingResponse")]
        System.Threading.Tasks.Task<api_EnumQryResponse> Enum_QueryLodgingAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_All", ReplyAction="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_AllResponse")]
        api_SettlementResponse Settlement_ExecuteBatch_All(string Sesskey, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_All", ReplyAction="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_AllResponse")]
        System.Threading.Tasks.Task<api_SettlementResponse> Settlement_ExecuteBatch_AllAsync(string Sesskey, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_Selective", ReplyAction="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_SelectiveResponse")]
        api_SettlementResponse Settlement_ExecuteBatch_Selective(string Sesskey, int[] TransactionIDs, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_Selective", ReplyAction="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_SelectiveResponse")]
        System.Threading.Tasks.Task<api_SettlementResponse> Settlement_ExecuteBatch_SelectiveAsync(string Sesskey, int[] TransactionIDs, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_SA", ReplyAction="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_SAResponse")]
        api_SettlementResponse Settlement_ExecuteBatch_SA(string Sesskey, int[] TransactionIDs, api_CCsaMerchant MerchRec);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_SA", ReplyAction="http://tempuri.org/ICardProcess/Settlement_ExecuteBatch_SAResponse")]
        System.Threading.Tasks.Task<api_SettlementResponse> Settlement_ExecuteBatch_SAAsync(string Sesskey, int[] TransactionIDs, api_CCsaMerchant MerchRec);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Batch_Log_Query", ReplyAction="http://tempuri.org/ICardProcess/Batch_Log_QueryResponse")]
        api_BatchLogQueryResponse Batch_Log_Query(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Batch_Log_Query", ReplyAction="http://tempuri.org/ICardProcess/Batch_Log_QueryResponse")]
        System.Threading.Tasks.Task<api_BatchLogQueryResponse> Batch_Log_QueryAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Transaction_FullDetail", ReplyAction="http://tempuri.org/ICardProcess/Transaction_FullDetailResponse")]
        api_TransactionFullDetailResponse Transaction_FullDetail(string Sesskey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Transaction_FullDetail", ReplyAction="http://tempuri.org/ICardProcess/Transaction_FullDetailResponse")]
        System.Threading.Tasks.Task<api_TransactionFullDetailResponse> Transaction_FullDetailAsync(string Sesskey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Transaction_Void", ReplyAction="http://tempuri.org/ICardProcess/Transaction_VoidResponse")]
        api_TransactionVoidResponse Transaction_Void(string Sesskey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Transaction_Void", ReplyAction="http://tempuri.org/ICardProcess/Transaction_VoidResponse")]
        System.Threading.Tasks.Task<api_TransactionVoidResponse> Transaction_VoidAsync(string Sesskey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Transaction_ApplyCredit", ReplyAction="http://tempuri.org/ICardProcess/Transaction_ApplyCreditResponse")]
        api_TransactionCreditResponse Transaction_ApplyCredit(string SessKey, int TxID, decimal CreditAmout);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/Transaction_ApplyCredit", ReplyAction="http://tempuri.org/ICardProcess/Transaction_ApplyCreditResponse")]
        System.Threading.Tasks.Task<api_TransactionCreditResponse> Transaction_ApplyCreditAsync(string SessKey, int TxID, decimal CreditAmout);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/VoiceSettingsQry", ReplyAction="http://tempuri.org/ICardProcess/VoiceSettingsQryResponse")]
        api_VoiceAuthSettingsResponse VoiceSettingsQry(string SessKey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/VoiceSettingsQry", ReplyAction="http://tempuri.org/ICardProcess/VoiceSettingsQryResponse")]
        System.Threading.Tasks.Task<api_VoiceAuthSettingsResponse> VoiceSettingsQryAsync(string SessKey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardVoiceAuth", ReplyAction="http://tempuri.org/ICardProcess/CreditCardVoiceAuthResponse")]
        api_CCSaleResponse CreditCardVoiceAuth(string SessKey, string ApprovalCode, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardVoiceAuth", ReplyAction="http://tempuri.org/ICardProcess/CreditCardVoiceAuthResponse")]
        System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardVoiceAuthAsync(string SessKey, string ApprovalCode, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardVoiceAuthSA", ReplyAction="http://tempuri.org/ICardProcess/CreditCardVoiceAuthSAResponse")]
        api_SALodgingSaleResponse CreditCardVoiceAuthSA(string SessKey, string ApprovalCode, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/CreditCardVoiceAuthSA", ReplyAction="http://tempuri.org/ICardProcess/CreditCardVoiceAuthSAResponse")]
        System.Threading.Tasks.Task<api_SALodgingSaleResponse> CreditCardVoiceAuthSAAsync(string SessKey, string ApprovalCode, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/utilAppSession", ReplyAction="http://tempuri.org/ICardProcess/utilAppSessionResponse")]
        api_UtilAppSessionResponse utilAppSession(string SessKey, string UtilCode, string RecogWord);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/utilAppSession", ReplyAction="http://tempuri.org/ICardProcess/utilAppSessionResponse")]
        System.Threading.Tasks.Task<api_UtilAppSessionResponse> utilAppSessionAsync(string SessKey, string UtilCode, string RecogWord);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/UnlockRecordsWithOptions", ReplyAction="http://tempuri.org/ICardProcess/UnlockRecordsWithOptionsResponse")]
        api_UnlockRecordsResponse UnlockRecordsWithOptions(string SessKey, api_UnlockRecordsOptions UnLockOptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/UnlockRecordsWithOptions", ReplyAction="http://tempuri.org/ICardProcess/UnlockRecordsWithOptionsResponse")]
        System.Threading.Tasks.Task<api_UnlockRecordsResponse> UnlockRecordsWithOptionsAsync(string SessKey, api_UnlockRecordsOptions UnLockOptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Cancel", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_CancelResponse")]
        api_ConsentAnnualCancelResponse ConsentAnnual_Cancel(string Sesskey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Cancel", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_CancelResponse")]
        System.Threading.Tasks.Task<api_ConsentAnnualCancelResponse> ConsentAnnual_CancelAsync(string Sesskey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_SA", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_SAResponse")]
        api_SALodgingSaleResponse LodgingSale_SA(string SessKey, api_CCsaMerchant MerchRec, api_CardInfo3 CI, api_Person AcctHolder, api_LodgingDetails LodgeDetails);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_SA", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_SAResponse")]
        System.Threading.Tasks.Task<api_SALodgingSaleResponse> LodgingSale_SAAsync(string SessKey, api_CCsaMerchant MerchRec, api_CardInfo3 CI, api_Person AcctHolder, api_LodgingDetails LodgeDetails);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_CardPres", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_CardPresResponse")]
        api_LodgingSaleResponse LodgingSale_CardPres(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_LodgingDetails LodgeDetails, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_CardPres", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_CardPresResponse")]
        System.Threading.Tasks.Task<api_LodgingSaleResponse> LodgingSale_CardPresAsync(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_LodgingDetails LodgeDetails, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_Manual", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_ManualResponse")]
        api_LodgingSaleResponse LodgingSale_Manual(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_LodgingDetails LodgeDetails, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_Manual", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_ManualResponse")]
        System.Threading.Tasks.Task<api_LodgingSaleResponse> LodgingSale_ManualAsync(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_LodgingDetails LodgeDetails, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_ByConsent", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_ByConsentResponse")]
        api_LodgingSaleResponse LodgingSale_ByConsent(string SessKey, int ConsentID, api_LodgingDetails LodgeDetails, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_ByConsent", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_ByConsentResponse")]
        System.Threading.Tasks.Task<api_LodgingSaleResponse> LodgingSale_ByConsentAsync(string SessKey, int ConsentID, api_LodgingDetails LodgeDetails, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_ByConsent_Exp", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_ByConsent_ExpResponse")]
        api_LodgingSaleResponse LodgingSale_ByConsent_Exp(string SessKey, int ConsentID, api_LodgingDetails LodgeDetails, string UserOperator, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingSale_ByConsent_Exp", ReplyAction="http://tempuri.org/ICardProcess/LodgingSale_ByConsent_ExpResponse")]
        System.Threading.Tasks.Task<api_LodgingSaleResponse> LodgingSale_ByConsent_ExpAsync(string SessKey, int ConsentID, api_LodgingDetails LodgeDetails, string UserOperator, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/TransactionReceiptQry", ReplyAction="http://tempuri.org/ICardProcess/TransactionReceiptQryResponse")]
        api_TxReceiptQryResponse TransactionReceiptQry(string SessKey, int TxID, int ReceiptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/TransactionReceiptQry", ReplyAction="http://tempuri.org/ICardProcess/TransactionReceiptQryResponse")]
        System.Threading.Tasks.Task<api_TxReceiptQryResponse> TransactionReceiptQryAsync(string SessKey, int TxID, int ReceiptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_FullDetail", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_FullDetailResponse")]
        api_ConsentRecurringFullDetailResponse ConsentRecurring_FullDetail(string SessKey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_FullDetail", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_FullDetailResponse")]
        System.Threading.Tasks.Task<api_ConsentRecurringFullDetailResponse> ConsentRecurring_FullDetailAsync(string SessKey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Query", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_QueryResponse")]
        api_ConsentRecurringQryResponse ConsentRecurring_Query(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Query", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_QueryResponse")]
        System.Threading.Tasks.Task<api_ConsentRecurringQryResponse> ConsentRecurring_QueryAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentGeneral_Query", ReplyAction="http://tempuri.org/ICardProcess/ConsentGeneral_QueryResponse")]
        api_ConsentGeneralQryResponse ConsentGeneral_Query(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentGeneral_Query", ReplyAction="http://tempuri.org/ICardProcess/ConsentGeneral_QueryResponse")]
        System.Threading.Tasks.Task<api_ConsentGeneralQryResponse> ConsentGeneral_QueryAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/AcctSettingsGroup_Query", ReplyAction="http://tempuri.org/ICardProcess/AcctSettingsGroup_QueryResponse")]
        api_AcctSettingsQryResponse AcctSettingsGroup_Query(string SessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/AcctSettingsGroup_Query", ReplyAction="http://tempuri.org/ICardProcess/AcctSettingsGroup_QueryResponse")]
        System.Threading.Tasks.Task<api_AcctSettingsQryResponse> AcctSettingsGroup_QueryAsync(string SessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Query_Apr", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_Query_AprResponse")]
        api_ConsentAnnualAprQryResponse ConsentAnnual_Query_Apr(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Query_Apr", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_Query_AprResponse")]
        System.Threading.Tasks.Task<api_ConsentAnnualAprQryResponse> ConsentAnnual_Query_AprAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Modify", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_ModifyResponse")]
        api_ConsentModifyResponse ConsentAnnual_Modify(string SessKey, int ConsentID, api_ConsentAnnualEditor ConsentMods);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnual_Modify", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnual_ModifyResponse")]
        System.Threading.Tasks.Task<api_ConsentModifyResponse> ConsentAnnual_ModifyAsync(string SessKey, int ConsentID, api_ConsentAnnualEditor ConsentMods);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnualReceiptQry", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnualReceiptQryResponse")]
        api_ConsentReceiptQryResponse ConsentAnnualReceiptQry(string SessKey, int ConsentID, int ReceiptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentAnnualReceiptQry", ReplyAction="http://tempuri.org/ICardProcess/ConsentAnnualReceiptQryResponse")]
        System.Threading.Tasks.Task<api_ConsentReceiptQryResponse> ConsentAnnualReceiptQryAsync(string SessKey, int ConsentID, int ReceiptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Modify", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_ModifyResponse")]
        api_ConsentModifyResponse ConsentRecurring_Modify(string SessKey, int ConsentID, api_ConsentRecurringEditor ConsentMods);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Modify", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_ModifyResponse")]
        System.Threading.Tasks.Task<api_ConsentModifyResponse> ConsentRecurring_ModifyAsync(string SessKey, int ConsentID, api_ConsentRecurringEditor ConsentMods);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ReceiptGenerate", ReplyAction="http://tempuri.org/ICardProcess/ReceiptGenerateResponse")]
        api_ReceiptQryResponse ReceiptGenerate(string SessKey, int REFID, int ReceiptType, int Recipient);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ReceiptGenerate", ReplyAction="http://tempuri.org/ICardProcess/ReceiptGenerateResponse")]
        System.Threading.Tasks.Task<api_ReceiptQryResponse> ReceiptGenerateAsync(string SessKey, int REFID, int ReceiptType, int Recipient);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ReceiptGenerate_DS", ReplyAction="http://tempuri.org/ICardProcess/ReceiptGenerate_DSResponse")]
        api_ReceiptQryResponse ReceiptGenerate_DS(string SessKey, int REFID, int ReceiptType, int Recipient);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ReceiptGenerate_DS", ReplyAction="http://tempuri.org/ICardProcess/ReceiptGenerate_DSResponse")]
        System.Threading.Tasks.Task<api_ReceiptQryResponse> ReceiptGenerate_DSAsync(string SessKey, int REFID, int ReceiptType, int Recipient);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Cancel", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_CancelResponse")]
        api_ConsentRecurringCancelResponse ConsentRecurring_Cancel(string Sesskey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentRecurring_Cancel", ReplyAction="http://tempuri.org/ICardProcess/ConsentRecurring_CancelResponse")]
        System.Threading.Tasks.Task<api_ConsentRecurringCancelResponse> ConsentRecurring_CancelAsync(string Sesskey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentsExpiringCards", ReplyAction="http://tempuri.org/ICardProcess/ConsentsExpiringCardsResponse")]
        api_ConsentsExpiringCardsQryResponse ConsentsExpiringCards(string Sesskey, int NumDays);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentsExpiringCards", ReplyAction="http://tempuri.org/ICardProcess/ConsentsExpiringCardsResponse")]
        System.Threading.Tasks.Task<api_ConsentsExpiringCardsQryResponse> ConsentsExpiringCardsAsync(string Sesskey, int NumDays);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentsExpiringCards_01", ReplyAction="http://tempuri.org/ICardProcess/ConsentsExpiringCards_01Response")]
        api_ConsentsExpiringCardsQryResponse ConsentsExpiringCards_01(string Sesskey, string StartDate, string EndDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentsExpiringCards_01", ReplyAction="http://tempuri.org/ICardProcess/ConsentsExpiringCards_01Response")]
        System.Threading.Tasks.Task<api_ConsentsExpiringCardsQryResponse> ConsentsExpiringCards_01Async(string Sesskey, string StartDate, string EndDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/RecurringSchedule_Query", ReplyAction="http://tempuri.org/ICardProcess/RecurringSchedule_QueryResponse")]
        api_RecurringScheduleQryResponse RecurringSchedule_Query(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/RecurringSchedule_Query", ReplyAction="http://tempuri.org/ICardProcess/RecurringSchedule_QueryResponse")]
        System.Threading.Tasks.Task<api_RecurringScheduleQryResponse> RecurringSchedule_QueryAsync(string SessKey, string Query);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/RecurringSchedule_Modify", ReplyAction="http://tempuri.org/ICardProcess/RecurringSchedule_ModifyResponse")]
        api_RecurringScheduleModifyResponse RecurringSchedule_Modify(string SessKey, int SchedID, decimal PaymentAmount, string DueDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/RecurringSchedule_Modify", ReplyAction="http://tempuri.org/ICardProcess/RecurringSchedule_ModifyResponse")]
        System.Threading.Tasks.Task<api_RecurringScheduleModifyResponse> RecurringSchedule_ModifyAsync(string SessKey, int SchedID, decimal PaymentAmount, string DueDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/RecurringSchedule_Cancel", ReplyAction="http://tempuri.org/ICardProcess/RecurringSchedule_CancelResponse")]
        api_RecurringScheduleModifyResponse RecurringSchedule_Cancel(string SessKey, int SchedID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/RecurringSchedule_Cancel", ReplyAction="http://tempuri.org/ICardProcess/RecurringSchedule_CancelResponse")]
        System.Threading.Tasks.Task<api_RecurringScheduleModifyResponse> RecurringSchedule_CancelAsync(string SessKey, int SchedID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckoutByTxID", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckoutByTxIDResponse")]
        api_LodgingCheckoutResponse LodgingCheckoutByTxID(string SessKey, int TxID, decimal FinalAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckoutByTxID", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckoutByTxIDResponse")]
        System.Threading.Tasks.Task<api_LodgingCheckoutResponse> LodgingCheckoutByTxIDAsync(string SessKey, int TxID, decimal FinalAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckoutByStayID", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckoutByStayIDResponse")]
        api_LodgingCheckoutResponse LodgingCheckoutByStayID(string SessKey, int StayID, decimal FinalAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckoutByStayID", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckoutByStayIDResponse")]
        System.Threading.Tasks.Task<api_LodgingCheckoutResponse> LodgingCheckoutByStayIDAsync(string SessKey, int StayID, decimal FinalAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckoutFullByTxID", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckoutFullByTxIDResponse")]
        api_LodgingCheckoutResponse LodgingCheckoutFullByTxID(string SessKey, int TxID, string ExtraChargesCode, System.DateTime DepartureDate, decimal FinalAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckoutFullByTxID", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckoutFullByTxIDResponse")]
        System.Threading.Tasks.Task<api_LodgingCheckoutResponse> LodgingCheckoutFullByTxIDAsync(string SessKey, int TxID, string ExtraChargesCode, System.DateTime DepartureDate, decimal FinalAmount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckin_Composite", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckin_CompositeResponse")]
        api_LodgingCheckInRespEMV LodgingCheckin_Composite(string SessKey, api_Purchase Purch, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_LodgingCheckInDetails Chk, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckin_Composite", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckin_CompositeResponse")]
        System.Threading.Tasks.Task<api_LodgingCheckInRespEMV> LodgingCheckin_CompositeAsync(string SessKey, api_Purchase Purch, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_LodgingCheckInDetails Chk, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckinByConsentID", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckinByConsentIDResponse")]
        api_LodgingCheckInResponse LodgingCheckinByConsentID(string SessKey, int ConsentID, api_LodgingCheckInDetails CheckInDetails, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/LodgingCheckinByConsentID", ReplyAction="http://tempuri.org/ICardProcess/LodgingCheckinByConsentIDResponse")]
        System.Threading.Tasks.Task<api_LodgingCheckInResponse> LodgingCheckinByConsentIDAsync(string SessKey, int ConsentID, api_LodgingCheckInDetails CheckInDetails, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ProcessScheduledPayments", ReplyAction="http://tempuri.org/ICardProcess/ProcessScheduledPaymentsResponse")]
        api_ConsentsProcessScheduledResponse ProcessScheduledPayments(string SessKey, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ProcessScheduledPayments", ReplyAction="http://tempuri.org/ICardProcess/ProcessScheduledPaymentsResponse")]
        System.Threading.Tasks.Task<api_ConsentsProcessScheduledResponse> ProcessScheduledPaymentsAsync(string SessKey, int MerchID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ProcessScheduledPaymentsSelective", ReplyAction="http://tempuri.org/ICardProcess/ProcessScheduledPaymentsSelectiveResponse")]
        api_ConsentsProcessScheduledResponse ProcessScheduledPaymentsSelective(string SessKey, int[] SchedIDs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ProcessScheduledPaymentsSelective", ReplyAction="http://tempuri.org/ICardProcess/ProcessScheduledPaymentsSelectiveResponse")]
        System.Threading.Tasks.Task<api_ConsentsProcessScheduledResponse> ProcessScheduledPaymentsSelectiveAsync(string SessKey, int[] SchedIDs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_Create_CP", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_Create_CPResponse")]
        api_ConsentCreateResponse ConsentSubscription_Create_CP(string SessKey, string Track, api_ConsentSubscriptionCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_Create_CP", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_Create_CPResponse")]
        System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentSubscription_Create_CPAsync(string SessKey, string Track, api_ConsentSubscriptionCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_Create_MAN", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_Create_MANResponse")]
        api_ConsentCreateResponse ConsentSubscription_Create_MAN(string SessKey, api_CardInfo ccCardInfo, api_ConsentSubscriptionCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_Create_MAN", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_Create_MANResponse")]
        System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentSubscription_Create_MANAsync(string SessKey, api_CardInfo ccCardInfo, api_ConsentSubscriptionCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_FullDetail", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_FullDetailResponse")]
        api_ConsentSubscriptionFullDetailResponse ConsentSubscription_FullDetail(string SessKey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_FullDetail", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_FullDetailResponse")]
        System.Threading.Tasks.Task<api_ConsentSubscriptionFullDetailResponse> ConsentSubscription_FullDetailAsync(string SessKey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_Modify", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_ModifyResponse")]
        api_ConsentModifyResponse ConsentSubscription_Modify(string SessKey, int ConsentID, api_ConsentSubscriptionEditor ConsentMods);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_Modify", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_ModifyResponse")]
        System.Threading.Tasks.Task<api_ConsentModifyResponse> ConsentSubscription_ModifyAsync(string SessKey, int ConsentID, api_ConsentSubscriptionEditor ConsentMods);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_Cancel", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_CancelResponse")]
        api_ConsentSubscriptionCancelResponse ConsentSubscription_Cancel(string Sesskey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ConsentSubscription_Cancel", ReplyAction="http://tempuri.org/ICardProcess/ConsentSubscription_CancelResponse")]
        System.Threading.Tasks.Task<api_ConsentSubscriptionCancelResponse> ConsentSubscription_CancelAsync(string Sesskey, int ConsentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/AccountProfileQry", ReplyAction="http://tempuri.org/ICardProcess/AccountProfileQryResponse")]
        api_AccountProfileQryResponse AccountProfileQry(string Sesskey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/AccountProfileQry", ReplyAction="http://tempuri.org/ICardProcess/AccountProfileQryResponse")]
        System.Threading.Tasks.Task<api_AccountProfileQryResponse> AccountProfileQryAsync(string Sesskey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/AccountSettingsQry", ReplyAction="http://tempuri.org/ICardProcess/AccountSettingsQryResponse")]
        api_AccountSettingsQryResponse AccountSettingsQry(string SessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/AccountSettingsQry", ReplyAction="http://tempuri.org/ICardProcess/AccountSettingsQryResponse")]
        System.Threading.Tasks.Task<api_AccountSettingsQryResponse> AccountSettingsQryAsync(string SessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/DeclineCodeQry", ReplyAction="http://tempuri.org/ICardProcess/DeclineCodeQryResponse")]
        api_DeclineCodeQryResponse DeclineCodeQry(string Sesskey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/DeclineCodeQry", ReplyAction="http://tempuri.org/ICardProcess/DeclineCodeQryResponse")]
        System.Threading.Tasks.Task<api_DeclineCodeQryResponse> DeclineCodeQryAsync(string Sesskey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ReceiptDetail_Query", ReplyAction="http://tempuri.org/ICardProcess/ReceiptDetail_QueryResponse")]
        api_ReceiptDetail_QueryResponse ReceiptDetail_Query(string SessKey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/ReceiptDetail_Query", ReplyAction="http://tempuri.org/ICardProcess/ReceiptDetail_QueryResponse")]
        System.Threading.Tasks.Task<api_ReceiptDetail_QueryResponse> ReceiptDetail_QueryAsync(string SessKey, int TxID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/SMSPayment", ReplyAction="http://tempuri.org/ICardProcess/SMSPaymentResponse")]
        api_SMSPaymentResponse SMSPayment(string SessKey, api_SMSPayment PaymentObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/SMSPayment", ReplyAction="http://tempuri.org/ICardProcess/SMSPaymentResponse")]
        System.Threading.Tasks.Task<api_SMSPaymentResponse> SMSPaymentAsync(string SessKey, api_SMSPayment PaymentObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/SendEmail", ReplyAction="http://tempuri.org/ICardProcess/SendEmailResponse")]
        api_SendEmailResponse SendEmail(string SessKey, api_MailMessage Msg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICardProcess/SendEmail", ReplyAction="http://tempuri.org/ICardProcess/SendEmailResponse")]
        System.Threading.Tasks.Task<api_SendEmailResponse> SendEmailAsync(string SessKey, api_MailMessage Msg);
    }
}

#pragma warning restore 1591
