namespace FrameworkBO.CardProc {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CardProcessClient : System.ServiceModel.ClientBase<ICardProcess>, ICardProcess {
        
        public CardProcessClient() {
        }
        
        public CardProcessClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CardProcessClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CardProcessClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CardProcessClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public api_AuthResponse Authenticate(string AcctCode, string Token) {
            return base.Channel.Authenticate(AcctCode, Token);
        }
        
        public System.Threading.Tasks.Task<api_AuthResponse> AuthenticateAsync(string AcctCode, string Token) {
            return base.Channel.AuthenticateAsync(AcctCode, Token);
        }
        
        public api_VTauthResponse VTAuthenticate(string UserName, string Password) {
            return base.Channel.VTAuthenticate(UserName, Password);
        }
        
        public System.Threading.Tasks.Task<api_VTauthResponse> VTAuthenticateAsync(string UserName, string Password) {
            return base.Channel.VTAuthenticateAsync(UserName, Password);
        }

        public api_ACHSaleResponse ACHConsentAnnual_ProcPayment(string SessKey, int ConsentID, decimal ProcessAmount) {
            return base.Channel.ACHConsentAnnual_ProcPayment(SessKey, ConsentID, ProcessAmount);
        }
        
        public System.Threading.Tasks.Task<api_ACHSaleResponse> ACHConsentAnnual_ProcPaymentAsync(string SessKey, int ConsentID, decimal ProcessAmount) {
            return base.Channel.ACHConsentAnnual_ProcPaymentAsync(SessKey, ConsentID, ProcessAmount);
        }
        
        public api_ACHSaleResponse ACHConsentAnnual_ProcPayment_Alt(string SessKey, int ConsentID, decimal ProcessAmount, int AlternateMerchID) {
            return base.Channel.ACHConsentAnnual_ProcPayment_Alt(SessKey, ConsentID, ProcessAmount, AlternateMerchID);
        }
        
        public System.Threading.Tasks.Task<api_ACHSaleResponse> ACHConsentAnnual_ProcPayment_AltAsync(string SessKey, int ConsentID, decimal ProcessAmount, int AlternateMerchID) {
            return base.Channel.ACHConsentAnnual_ProcPayment_AltAsync(SessKey, ConsentID, ProcessAmount, AlternateMerchID);
        }
        
        public api_ACHVoidResponse ACHTransaction_Void(string Sesskey, int TxID) {
            return base.Channel.ACHTransaction_Void(Sesskey, TxID);
        }
        
        public System.Threading.Tasks.Task<api_ACHVoidResponse> ACHTransaction_VoidAsync(string Sesskey, int TxID) {
            return base.Channel.ACHTransaction_VoidAsync(Sesskey, TxID);
        }
        
        public api_ACH_TransactionCreditResponse ACH_ApplyCredit(string SessKey, int TxID, decimal CreditAmout) {
            return base.Channel.ACH_ApplyCredit(SessKey, TxID, CreditAmout);
        }
        
        public System.Threading.Tasks.Task<api_ACH_TransactionCreditResponse> ACH_ApplyCreditAsync(string SessKey, int TxID, decimal CreditAmout) {
            return base.Channel.ACH_ApplyCreditAsync(SessKey, TxID, CreditAmout);
        }
        
        public api_ACHTransactionQryResponse ACHTransaction_Query(string SessKey, string Query) {
            return base.Channel.ACHTransaction_Query(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_ACHTransactionQryResponse> ACHTransaction_QueryAsync(string SessKey, string Query) {
            return base.Channel.ACHTransaction_QueryAsync(SessKey, Query);
        }
        
        public api_RecurConsentCreateResponse ConsentRecurring_Create(string SessKey, api_CardInfo2 ccCardInfo, api_ConsentRecurringCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentRecurring_Create(SessKey, ccCardInfo, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public System.Threading.Tasks.Task<api_RecurConsentCreateResponse> ConsentRecurring_CreateAsync(string SessKey, api_CardInfo2 ccCardInfo, api_ConsentRecurringCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentRecurring_CreateAsync(SessKey, ccCardInfo, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public api_RecurConsentCreateResponse ConsentRecurring_Create2(string SessKey, api_CardInfo2 ccCardInfo, api_ConsentRecurringCreator2 ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentRecurring_Create2(SessKey, ccCardInfo, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public System.Threading.Tasks.Task<api_RecurConsentCreateResponse> ConsentRecurring_Create2Async(string SessKey, api_CardInfo2 ccCardInfo, api_ConsentRecurringCreator2 ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentRecurring_Create2Async(SessKey, ccCardInfo, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public api_CCSaleResponse CreditCardSale_Composite(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardSale_Composite(SessKey, Purchase, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardSale_CompositeAsync(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardSale_CompositeAsync(SessKey, Purchase, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public api_ConsentCreateResponse ConsentAnnual_Composite(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_ConsentAnnualCreator ConsentCreator) {
            return base.Channel.ConsentAnnual_Composite(SessKey, Purchase, AcctHolder, EndCustomer, ConsentCreator);
        }
        
        public System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentAnnual_CompositeAsync(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_ConsentAnnualCreator ConsentCreator) {
            return base.Channel.ConsentAnnual_CompositeAsync(SessKey, Purchase, AcctHolder, EndCustomer, ConsentCreator);
        }
        
        public api_RecurConsentCreateResponse ConsentRecurring_Composite(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_ConsentRecurringCreator2 ConsentCreator) {
            return base.Channel.ConsentRecurring_Composite(SessKey, Purchase, AcctHolder, EndCustomer, ConsentCreator);
        }
        
        public System.Threading.Tasks.Task<api_RecurConsentCreateResponse> ConsentRecurring_CompositeAsync(string SessKey, api_Purchase Purchase, api_Person AcctHolder, api_Person EndCustomer, api_ConsentRecurringCreator2 ConsentCreator) {
            return base.Channel.ConsentRecurring_CompositeAsync(SessKey, Purchase, AcctHolder, EndCustomer, ConsentCreator);
        }
        
        public api_CCSaleResponse CreditCardSale_CardPresent(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardSale_CardPresent(SessKey, Track, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardSale_CardPresentAsync(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardSale_CardPresentAsync(SessKey, Track, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public api_CCSaleResponse CreditCardSale_EMV(string SessKey, string Track, string EmvTags, api_EmvReceipt RecTags, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardSale_EMV(SessKey, Track, EmvTags, RecTags, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardSale_EMVAsync(string SessKey, string Track, string EmvTags, api_EmvReceipt RecTags, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardSale_EMVAsync(SessKey, Track, EmvTags, RecTags, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public api_CCSaleResponse CreditCardSale_Manual(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardSale_Manual(SessKey, ccCardInfo, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardSale_ManualAsync(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardSale_ManualAsync(SessKey, ccCardInfo, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public api_CCSaleResponse CreditCardAuthOnly_CardPresent(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardAuthOnly_CardPresent(SessKey, Track, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardAuthOnly_CardPresentAsync(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardAuthOnly_CardPresentAsync(SessKey, Track, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public api_CCSaleResponse CreditCardAuthOnly_Manual(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardAuthOnly_Manual(SessKey, ccCardInfo, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardAuthOnly_ManualAsync(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_PurchDetails PurchItems, int MerchID) {
            return base.Channel.CreditCardAuthOnly_ManualAsync(SessKey, ccCardInfo, AcctHolder, EndCustomer, Amounts, PurchItems, MerchID);
        }
        
        public api_ConsentCreateResponse ConsentAnnual_Create_CP(string SessKey, string Track, api_ConsentAnnualCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentAnnual_Create_CP(SessKey, Track, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentAnnual_Create_CPAsync(string SessKey, string Track, api_ConsentAnnualCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentAnnual_Create_CPAsync(SessKey, Track, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public api_ConsentCreateResponse ConsentAnnual_Create_MAN(string SessKey, api_CardInfo ccCardInfo, api_ConsentAnnualCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentAnnual_Create_MAN(SessKey, ccCardInfo, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentAnnual_Create_MANAsync(string SessKey, api_CardInfo ccCardInfo, api_ConsentAnnualCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentAnnual_Create_MANAsync(SessKey, ccCardInfo, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public api_ConsentAnnualQryResponse ConsentAnnual_Query(string SessKey, string Query) {
            return base.Channel.ConsentAnnual_Query(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_ConsentAnnualQryResponse> ConsentAnnual_QueryAsync(string SessKey, string Query) {
            return base.Channel.ConsentAnnual_QueryAsync(SessKey, Query);
        }
        
        public api_ConsentAnnualStatsResponse ConsentAnnual_Stats(string SessKey, int ConsentID) {
            return base.Channel.ConsentAnnual_Stats(SessKey, ConsentID);
        }
        
        public System.Threading.Tasks.Task<api_ConsentAnnualStatsResponse> ConsentAnnual_StatsAsync(string SessKey, int ConsentID) {
            return base.Channel.ConsentAnnual_StatsAsync(SessKey, ConsentID);
        }
        
        public api_ConsentAnnualFullDetailResponse ConsentAnnual_FullDetail(string SessKey, int ConsentID) {
            return base.Channel.ConsentAnnual_FullDetail(SessKey, ConsentID);
        }
        
        public System.Threading.Tasks.Task<api_ConsentAnnualFullDetailResponse> ConsentAnnual_FullDetailAsync(string SessKey, int ConsentID) {
            return base.Channel.ConsentAnnual_FullDetailAsync(SessKey, ConsentID);
        }
        
        public api_CCSaleResponse ConsentAnnual_ProcPayment(string SessKey, int ConsentID, decimal ProcessAmount) {
            return base.Channel.ConsentAnnual_ProcPayment(SessKey, ConsentID, ProcessAmount);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> ConsentAnnual_ProcPaymentAsync(string SessKey, int ConsentID, decimal ProcessAmount) {
            return base.Channel.ConsentAnnual_ProcPaymentAsync(SessKey, ConsentID, ProcessAmount);
        }
        
        public api_CCSaleResponse ConsentAnnual_ProcPayment_Alt(string SessKey, int ConsentID, decimal ProcessAmount, int AlternateMerchID) {
            return base.Channel.ConsentAnnual_ProcPayment_Alt(SessKey, ConsentID, ProcessAmount, AlternateMerchID);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> ConsentAnnual_ProcPayment_AltAsync(string SessKey, int ConsentID, decimal ProcessAmount, int AlternateMerchID) {
            return base.Channel.ConsentAnnual_ProcPayment_AltAsync(SessKey, ConsentID, ProcessAmount, AlternateMerchID);
        }
        
        public api_TransactionQryResponse Transaction_Query(string SessKey, string Query) {
            return base.Channel.Transaction_Query(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_TransactionQryResponse> Transaction_QueryAsync(string SessKey, string Query) {
            return base.Channel.Transaction_QueryAsync(SessKey, Query);
        }
        
        public api_EnumQryResponse Enum_Query(string SessKey, string Query) {
            return base.Channel.Enum_Query(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_EnumQryResponse> Enum_QueryAsync(string SessKey, string Query) {
            return base.Channel.Enum_QueryAsync(SessKey, Query);
        }
        
        public api_EnumQryResponse Enum_QueryLodging(string SessKey, string Query) {
            return base.Channel.Enum_QueryLodging(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_EnumQryResponse> Enum_QueryLodgingAsync(string SessKey, string Query) {
            return base.Channel.Enum_QueryLodgingAsync(SessKey, Query);
        }
        
        public api_SettlementResponse Settlement_ExecuteBatch_All(string Sesskey, int MerchID) {
            return base.Channel.Settlement_ExecuteBatch_All(Sesskey, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_SettlementResponse> Settlement_ExecuteBatch_AllAsync(string Sesskey, int MerchID) {
            return base.Channel.Settlement_ExecuteBatch_AllAsync(Sesskey, MerchID);
        }
        
        public api_SettlementResponse Settlement_ExecuteBatch_Selective(string Sesskey, int[] TransactionIDs, int MerchID) {
            return base.Channel.Settlement_ExecuteBatch_Selective(Sesskey, TransactionIDs, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_SettlementResponse> Settlement_ExecuteBatch_SelectiveAsync(string Sesskey, int[] TransactionIDs, int MerchID) {
            return base.Channel.Settlement_ExecuteBatch_SelectiveAsync(Sesskey, TransactionIDs, MerchID);
        }
        
        public api_SettlementResponse Settlement_ExecuteBatch_SA(string Sesskey, int[] TransactionIDs, api_CCsaMerchant MerchRec) {
            return base.Channel.Settlement_ExecuteBatch_SA(Sesskey, TransactionIDs, MerchRec);
        }
        
        public System.Threading.Tasks.Task<api_SettlementResponse> Settlement_ExecuteBatch_SAAsync(string Sesskey, int[] TransactionIDs, api_CCsaMerchant MerchRec) {
            return base.Channel.Settlement_ExecuteBatch_SAAsync(Sesskey, TransactionIDs, MerchRec);
        }
        
        public api_BatchLogQueryResponse Batch_Log_Query(string SessKey, string Query) {
            return base.Channel.Batch_Log_Query(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_BatchLogQueryResponse> Batch_Log_QueryAsync(string SessKey, string Query) {
            return base.Channel.Batch_Log_QueryAsync(SessKey, Query);
        }
        
        public api_TransactionFullDetailResponse Transaction_FullDetail(string Sesskey, int TxID) {
            return base.Channel.Transaction_FullDetail(Sesskey, TxID);
        }
        
        public System.Threading.Tasks.Task<api_TransactionFullDetailResponse> Transaction_FullDetailAsync(string Sesskey, int TxID) {
            return base.Channel.Transaction_FullDetailAsync(Sesskey, TxID);
        }
        
        public api_TransactionVoidResponse Transaction_Void(string Sesskey, int TxID) {
            return base.Channel.Transaction_Void(Sesskey, TxID);
        }
        
        public System.Threading.Tasks.Task<api_TransactionVoidResponse> Transaction_VoidAsync(string Sesskey, int TxID) {
            return base.Channel.Transaction_VoidAsync(Sesskey, TxID);
        }
        
        public api_TransactionCreditResponse Transaction_ApplyCredit(string SessKey, int TxID, decimal CreditAmout) {
            return base.Channel.Transaction_ApplyCredit(SessKey, TxID, CreditAmout);
        }
        
        public System.Threading.Tasks.Task<api_TransactionCreditResponse> Transaction_ApplyCreditAsync(string SessKey, int TxID, decimal CreditAmout) {
            return base.Channel.Transaction_ApplyCreditAsync(SessKey, TxID, CreditAmout);
        }
        
        public api_VoiceAuthSettingsResponse VoiceSettingsQry(string SessKey, int TxID) {
            return base.Channel.VoiceSettingsQry(SessKey, TxID);
        }
        
        public System.Threading.Tasks.Task<api_VoiceAuthSettingsResponse> VoiceSettingsQryAsync(string SessKey, int TxID) {
            return base.Channel.VoiceSettingsQryAsync(SessKey, TxID);
        }
        
        public api_CCSaleResponse CreditCardVoiceAuth(string SessKey, string ApprovalCode, int TxID) {
            return base.Channel.CreditCardVoiceAuth(SessKey, ApprovalCode, TxID);
        }
        
        public System.Threading.Tasks.Task<api_CCSaleResponse> CreditCardVoiceAuthAsync(string SessKey, string ApprovalCode, int TxID) {
            return base.Channel.CreditCardVoiceAuthAsync(SessKey, ApprovalCode, TxID);
        }
        
        public api_SALodgingSaleResponse CreditCardVoiceAuthSA(string SessKey, string ApprovalCode, int TxID) {
            return base.Channel.CreditCardVoiceAuthSA(SessKey, ApprovalCode, TxID);
        }
        
        public System.Threading.Tasks.Task<api_SALodgingSaleResponse> CreditCardVoiceAuthSAAsync(string SessKey, string ApprovalCode, int TxID) {
            return base.Channel.CreditCardVoiceAuthSAAsync(SessKey, ApprovalCode, TxID);
        }
        
        public api_UtilAppSessionResponse utilAppSession(string SessKey, string UtilCode, string RecogWord) {
            return base.Channel.utilAppSession(SessKey, UtilCode, RecogWord);
        }
        
        public System.Threading.Tasks.Task<api_UtilAppSessionResponse> utilAppSessionAsync(string SessKey, string UtilCode, string RecogWord) {
            return base.Channel.utilAppSessionAsync(SessKey, UtilCode, RecogWord);
        }
        
        public api_UnlockRecordsResponse UnlockRecordsWithOptions(string SessKey, api_UnlockRecordsOptions UnLockOptions) {
            return base.Channel.UnlockRecordsWithOptions(SessKey, UnLockOptions);
        }
        
        public System.Threading.Tasks.Task<api_UnlockRecordsResponse> UnlockRecordsWithOptionsAsync(string SessKey, api_UnlockRecordsOptions UnLockOptions) {
            return base.Channel.UnlockRecordsWithOptionsAsync(SessKey, UnLockOptions);
        }
        
        public api_ConsentAnnualCancelResponse ConsentAnnual_Cancel(string Sesskey, int ConsentID) {
            return base.Channel.ConsentAnnual_Cancel(Sesskey, ConsentID);
        }
        
        public System.Threading.Tasks.Task<api_ConsentAnnualCancelResponse> ConsentAnnual_CancelAsync(string Sesskey, int ConsentID) {
            return base.Channel.ConsentAnnual_CancelAsync(Sesskey, ConsentID);
        }
        
        public api_SALodgingSaleResponse LodgingSale_SA(string SessKey, api_CCsaMerchant MerchRec, api_CardInfo3 CI, api_Person AcctHolder, api_LodgingDetails LodgeDetails) {
            return base.Channel.LodgingSale_SA(SessKey, MerchRec, CI, AcctHolder, LodgeDetails);
        }
        
        public System.Threading.Tasks.Task<api_SALodgingSaleResponse> LodgingSale_SAAsync(string SessKey, api_CCsaMerchant MerchRec, api_CardInfo3 CI, api_Person AcctHolder, api_LodgingDetails LodgeDetails) {
            return base.Channel.LodgingSale_SAAsync(SessKey, MerchRec, CI, AcctHolder, LodgeDetails);
        }
        
        public api_LodgingSaleResponse LodgingSale_CardPres(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_LodgingDetails LodgeDetails, int MerchID) {
            return base.Channel.LodgingSale_CardPres(SessKey, Track, AcctHolder, EndCustomer, LodgeDetails, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_LodgingSaleResponse> LodgingSale_CardPresAsync(string SessKey, string Track, api_Person AcctHolder, api_Person EndCustomer, api_LodgingDetails LodgeDetails, int MerchID) {
            return base.Channel.LodgingSale_CardPresAsync(SessKey, Track, AcctHolder, EndCustomer, LodgeDetails, MerchID);
        }
        
        public api_LodgingSaleResponse LodgingSale_Manual(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_LodgingDetails LodgeDetails, int MerchID) {
            return base.Channel.LodgingSale_Manual(SessKey, ccCardInfo, AcctHolder, EndCustomer, LodgeDetails, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_LodgingSaleResponse> LodgingSale_ManualAsync(string SessKey, api_CardInfo ccCardInfo, api_Person AcctHolder, api_Person EndCustomer, api_LodgingDetails LodgeDetails, int MerchID) {
            return base.Channel.LodgingSale_ManualAsync(SessKey, ccCardInfo, AcctHolder, EndCustomer, LodgeDetails, MerchID);
        }
        
        public api_LodgingSaleResponse LodgingSale_ByConsent(string SessKey, int ConsentID, api_LodgingDetails LodgeDetails, int MerchID) {
            return base.Channel.LodgingSale_ByConsent(SessKey, ConsentID, LodgeDetails, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_LodgingSaleResponse> LodgingSale_ByConsentAsync(string SessKey, int ConsentID, api_LodgingDetails LodgeDetails, int MerchID) {
            return base.Channel.LodgingSale_ByConsentAsync(SessKey, ConsentID, LodgeDetails, MerchID);
        }
        
        public api_LodgingSaleResponse LodgingSale_ByConsent_Exp(string SessKey, int ConsentID, api_LodgingDetails LodgeDetails, string UserOperator, int MerchID) {
            return base.Channel.LodgingSale_ByConsent_Exp(SessKey, ConsentID, LodgeDetails, UserOperator, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_LodgingSaleResponse> LodgingSale_ByConsent_ExpAsync(string SessKey, int ConsentID, api_LodgingDetails LodgeDetails, string UserOperator, int MerchID) {
            return base.Channel.LodgingSale_ByConsent_ExpAsync(SessKey, ConsentID, LodgeDetails, UserOperator, MerchID);
        }
        
        public api_TxReceiptQryResponse TransactionReceiptQry(string SessKey, int TxID, int ReceiptType) {
            return base.Channel.TransactionReceiptQry(SessKey, TxID, ReceiptType);
        }
        
        public System.Threading.Tasks.Task<api_TxReceiptQryResponse> TransactionReceiptQryAsync(string SessKey, int TxID, int ReceiptType) {
            return base.Channel.TransactionReceiptQryAsync(SessKey, TxID, ReceiptType);
        }
        
        public api_ConsentRecurringFullDetailResponse ConsentRecurring_FullDetail(string SessKey, int ConsentID) {
            return base.Channel.ConsentRecurring_FullDetail(SessKey, ConsentID);
        }
        
        public System.Threading.Tasks.Task<api_ConsentRecurringFullDetailResponse> ConsentRecurring_FullDetailAsync(string SessKey, int ConsentID) {
            return base.Channel.ConsentRecurring_FullDetailAsync(SessKey, ConsentID);
        }
        
        public api_ConsentRecurringQryResponse ConsentRecurring_Query(string SessKey, string Query) {
            return base.Channel.ConsentRecurring_Query(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_ConsentRecurringQryResponse> ConsentRecurring_QueryAsync(string SessKey, string Query) {
            return base.Channel.ConsentRecurring_QueryAsync(SessKey, Query);
        }
        
        public api_ConsentGeneralQryResponse ConsentGeneral_Query(string SessKey, string Query) {
            return base.Channel.ConsentGeneral_Query(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_ConsentGeneralQryResponse> ConsentGeneral_QueryAsync(string SessKey, string Query) {
            return base.Channel.ConsentGeneral_QueryAsync(SessKey, Query);
        }
        
        public api_AcctSettingsQryResponse AcctSettingsGroup_Query(string SessKey) {
            return base.Channel.AcctSettingsGroup_Query(SessKey);
        }
        
        public System.Threading.Tasks.Task<api_AcctSettingsQryResponse> AcctSettingsGroup_QueryAsync(string SessKey) {
            return base.Channel.AcctSettingsGroup_QueryAsync(SessKey);
        }
        
        public api_ConsentAnnualAprQryResponse ConsentAnnual_Query_Apr(string SessKey, string Query) {
            return base.Channel.ConsentAnnual_Query_Apr(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_ConsentAnnualAprQryResponse> ConsentAnnual_Query_AprAsync(string SessKey, string Query) {
            return base.Channel.ConsentAnnual_Query_AprAsync(SessKey, Query);
        }
        
        public api_ConsentModifyResponse ConsentAnnual_Modify(string SessKey, int ConsentID, api_ConsentAnnualEditor ConsentMods) {
            return base.Channel.ConsentAnnual_Modify(SessKey, ConsentID, ConsentMods);
        }
        
        public System.Threading.Tasks.Task<api_ConsentModifyResponse> ConsentAnnual_ModifyAsync(string SessKey, int ConsentID, api_ConsentAnnualEditor ConsentMods) {
            return base.Channel.ConsentAnnual_ModifyAsync(SessKey, ConsentID, ConsentMods);
        }
        
        public api_ConsentReceiptQryResponse ConsentAnnualReceiptQry(string SessKey, int ConsentID, int ReceiptType) {
            return base.Channel.ConsentAnnualReceiptQry(SessKey, ConsentID, ReceiptType);
        }
        
        public System.Threading.Tasks.Task<api_ConsentReceiptQryResponse> ConsentAnnualReceiptQryAsync(string SessKey, int ConsentID, int ReceiptType) {
            return base.Channel.ConsentAnnualReceiptQryAsync(SessKey, ConsentID, ReceiptType);
        }
        
        public api_ConsentModifyResponse ConsentRecurring_Modify(string SessKey, int ConsentID, api_ConsentRecurringEditor ConsentMods) {
            return base.Channel.ConsentRecurring_Modify(SessKey, ConsentID, ConsentMods);
        }
        
        public System.Threading.Tasks.Task<api_ConsentModifyResponse> ConsentRecurring_ModifyAsync(string SessKey, int ConsentID, api_ConsentRecurringEditor ConsentMods) {
            return base.Channel.ConsentRecurring_ModifyAsync(SessKey, ConsentID, ConsentMods);
        }
        
        public api_ReceiptQryResponse ReceiptGenerate(string SessKey, int REFID, int ReceiptType, int Recipient) {
            return base.Channel.ReceiptGenerate(SessKey, REFID, ReceiptType, Recipient);
        }
        
        public System.Threading.Tasks.Task<api_ReceiptQryResponse> ReceiptGenerateAsync(string SessKey, int REFID, int ReceiptType, int Recipient) {
            return base.Channel.ReceiptGenerateAsync(SessKey, REFID, ReceiptType, Recipient);
        }
        
        public api_ReceiptQryResponse ReceiptGenerate_DS(string SessKey, int REFID, int ReceiptType, int Recipient) {
            return base.Channel.ReceiptGenerate_DS(SessKey, REFID, ReceiptType, Recipient);
        }
        
        public System.Threading.Tasks.Task<api_ReceiptQryResponse> ReceiptGenerate_DSAsync(string SessKey, int REFID, int ReceiptType, int Recipient) {
            return base.Channel.ReceiptGenerate_DSAsync(SessKey, REFID, ReceiptType, Recipient);
        }
        
        public api_ConsentRecurringCancelResponse ConsentRecurring_Cancel(string Sesskey, int ConsentID) {
            return base.Channel.ConsentRecurring_Cancel(Sesskey, ConsentID);
        }
        
        public System.Threading.Tasks.Task<api_ConsentRecurringCancelResponse> ConsentRecurring_CancelAsync(string Sesskey, int ConsentID) {
            return base.Channel.ConsentRecurring_CancelAsync(Sesskey, ConsentID);
        }
        
        public api_ConsentsExpiringCardsQryResponse ConsentsExpiringCards(string Sesskey, int NumDays) {
            return base.Channel.ConsentsExpiringCards(Sesskey, NumDays);
        }
        
        public System.Threading.Tasks.Task<api_ConsentsExpiringCardsQryResponse> ConsentsExpiringCardsAsync(string Sesskey, int NumDays) {
            return base.Channel.ConsentsExpiringCardsAsync(Sesskey, NumDays);
        }
        
        public api_ConsentsExpiringCardsQryResponse ConsentsExpiringCards_01(string Sesskey, string StartDate, string EndDate) {
            return base.Channel.ConsentsExpiringCards_01(Sesskey, StartDate, EndDate);
        }
        
        public System.Threading.Tasks.Task<api_ConsentsExpiringCardsQryResponse> ConsentsExpiringCards_01Async(string Sesskey, string StartDate, string EndDate) {
            return base.Channel.ConsentsExpiringCards_01Async(Sesskey, StartDate, EndDate);
        }
        
        public api_RecurringScheduleQryResponse RecurringSchedule_Query(string SessKey, string Query) {
            return base.Channel.RecurringSchedule_Query(SessKey, Query);
        }
        
        public System.Threading.Tasks.Task<api_RecurringScheduleQryResponse> RecurringSchedule_QueryAsync(string SessKey, string Query) {
            return base.Channel.RecurringSchedule_QueryAsync(SessKey, Query);
        }
        
        public api_RecurringScheduleModifyResponse RecurringSchedule_Modify(string SessKey, int SchedID, decimal PaymentAmount, string DueDate) {
            return base.Channel.RecurringSchedule_Modify(SessKey, SchedID, PaymentAmount, DueDate);
        }
        
        public System.Threading.Tasks.Task<api_RecurringScheduleModifyResponse> RecurringSchedule_ModifyAsync(string SessKey, int SchedID, decimal PaymentAmount, string DueDate) {
            return base.Channel.RecurringSchedule_ModifyAsync(SessKey, SchedID, PaymentAmount, DueDate);
        }
        
        public api_RecurringScheduleModifyResponse RecurringSchedule_Cancel(string SessKey, int SchedID) {
            return base.Channel.RecurringSchedule_Cancel(SessKey, SchedID);
        }
        
        public System.Threading.Tasks.Task<api_RecurringScheduleModifyResponse> RecurringSchedule_CancelAsync(string SessKey, int SchedID) {
            return base.Channel.RecurringSchedule_CancelAsync(SessKey, SchedID);
        }
        
        public api_LodgingCheckoutResponse LodgingCheckoutByTxID(string SessKey, int TxID, decimal FinalAmount) {
            return base.Channel.LodgingCheckoutByTxID(SessKey, TxID, FinalAmount);
        }
        
        public System.Threading.Tasks.Task<api_LodgingCheckoutResponse> LodgingCheckoutByTxIDAsync(string SessKey, int TxID, decimal FinalAmount) {
            return base.Channel.LodgingCheckoutByTxIDAsync(SessKey, TxID, FinalAmount);
        }
        
        public api_LodgingCheckoutResponse LodgingCheckoutByStayID(string SessKey, int StayID, decimal FinalAmount) {
            return base.Channel.LodgingCheckoutByStayID(SessKey, StayID, FinalAmount);
        }
        
        public System.Threading.Tasks.Task<api_LodgingCheckoutResponse> LodgingCheckoutByStayIDAsync(string SessKey, int StayID, decimal FinalAmount) {
            return base.Channel.LodgingCheckoutByStayIDAsync(SessKey, StayID, FinalAmount);
        }
        
        public api_LodgingCheckoutResponse LodgingCheckoutFullByTxID(string SessKey, int TxID, string ExtraChargesCode, System.DateTime DepartureDate, decimal FinalAmount) {
            return base.Channel.LodgingCheckoutFullByTxID(SessKey, TxID, ExtraChargesCode, DepartureDate, FinalAmount);
        }
        
        public System.Threading.Tasks.Task<api_LodgingCheckoutResponse> LodgingCheckoutFullByTxIDAsync(string SessKey, int TxID, string ExtraChargesCode, System.DateTime DepartureDate, decimal FinalAmount) {
            return base.Channel.LodgingCheckoutFullByTxIDAsync(SessKey, TxID, ExtraChargesCode, DepartureDate, FinalAmount);
        }
        
        public api_LodgingCheckInRespEMV LodgingCheckin_Composite(string SessKey, api_Purchase Purch, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_LodgingCheckInDetails Chk, int MerchID) {
            return base.Channel.LodgingCheckin_Composite(SessKey, Purch, AcctHolder, EndCustomer, Amounts, Chk, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_LodgingCheckInRespEMV> LodgingCheckin_CompositeAsync(string SessKey, api_Purchase Purch, api_Person AcctHolder, api_Person EndCustomer, api_Amounts Amounts, api_LodgingCheckInDetails Chk, int MerchID) {
            return base.Channel.LodgingCheckin_CompositeAsync(SessKey, Purch, AcctHolder, EndCustomer, Amounts, Chk, MerchID);
        }
        
        public api_LodgingCheckInResponse LodgingCheckinByConsentID(string SessKey, int ConsentID, api_LodgingCheckInDetails CheckInDetails, int MerchID) {
            return base.Channel.LodgingCheckinByConsentID(SessKey, ConsentID, CheckInDetails, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_LodgingCheckInResponse> LodgingCheckinByConsentIDAsync(string SessKey, int ConsentID, api_LodgingCheckInDetails CheckInDetails, int MerchID) {
            return base.Channel.LodgingCheckinByConsentIDAsync(SessKey, ConsentID, CheckInDetails, MerchID);
        }
        
        public api_ConsentsProcessScheduledResponse ProcessScheduledPayments(string SessKey, int MerchID) {
            return base.Channel.ProcessScheduledPayments(SessKey, MerchID);
        }
        
        public System.Threading.Tasks.Task<api_ConsentsProcessScheduledResponse> ProcessScheduledPaymentsAsync(string SessKey, int MerchID) {
            return base.Channel.ProcessScheduledPaymentsAsync(SessKey, MerchID);
        }
        
        public api_ConsentsProcessScheduledResponse ProcessScheduledPaymentsSelective(string SessKey, int[] SchedIDs) {
            return base.Channel.ProcessScheduledPaymentsSelective(SessKey, SchedIDs);
        }
        
        public System.Threading.Tasks.Task<api_ConsentsProcessScheduledResponse> ProcessScheduledPaymentsSelectiveAsync(string SessKey, int[] SchedIDs) {
            return base.Channel.ProcessScheduledPaymentsSelectiveAsync(SessKey, SchedIDs);
        }
        
        public api_ConsentCreateResponse ConsentSubscription_Create_CP(string SessKey, string Track, api_ConsentSubscriptionCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentSubscription_Create_CP(SessKey, Track, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentSubscription_Create_CPAsync(string SessKey, string Track, api_ConsentSubscriptionCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentSubscription_Create_CPAsync(SessKey, Track, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public api_ConsentCreateResponse ConsentSubscription_Create_MAN(string SessKey, api_CardInfo ccCardInfo, api_ConsentSubscriptionCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentSubscription_Create_MAN(SessKey, ccCardInfo, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public System.Threading.Tasks.Task<api_ConsentCreateResponse> ConsentSubscription_Create_MANAsync(string SessKey, api_CardInfo ccCardInfo, api_ConsentSubscriptionCreator ConsentCreator, api_Person AcctHolder, api_Person EndCustomer) {
            return base.Channel.ConsentSubscription_Create_MANAsync(SessKey, ccCardInfo, ConsentCreator, AcctHolder, EndCustomer);
        }
        
        public api_ConsentSubscriptionFullDetailResponse ConsentSubscription_FullDetail(string SessKey, int ConsentID) {
            return base.Channel.ConsentSubscription_FullDetail(SessKey, ConsentID);
        }
        
        public System.Threading.Tasks.Task<api_ConsentSubscriptionFullDetailResponse> ConsentSubscription_FullDetailAsync(string SessKey, int ConsentID) {
            return base.Channel.ConsentSubscription_FullDetailAsync(SessKey, ConsentID);
        }
        
        public api_ConsentModifyResponse ConsentSubscription_Modify(string SessKey, int ConsentID, api_ConsentSubscriptionEditor ConsentMods) {
            return base.Channel.ConsentSubscription_Modify(SessKey, ConsentID, ConsentMods);
        }
        
        public System.Threading.Tasks.Task<api_ConsentModifyResponse> ConsentSubscription_ModifyAsync(string SessKey, int ConsentID, api_ConsentSubscriptionEditor ConsentMods) {
            return base.Channel.ConsentSubscription_ModifyAsync(SessKey, ConsentID, ConsentMods);
        }
        
        public api_ConsentSubscriptionCancelResponse ConsentSubscription_Cancel(string Sesskey, int ConsentID) {
            return base.Channel.ConsentSubscription_Cancel(Sesskey, ConsentID);
        }
        
        public System.Threading.Tasks.Task<api_ConsentSubscriptionCancelResponse> ConsentSubscription_CancelAsync(string Sesskey, int ConsentID) {
            return base.Channel.ConsentSubscription_CancelAsync(Sesskey, ConsentID);
        }
        
        public api_AccountProfileQryResponse AccountProfileQry(string Sesskey) {
            return base.Channel.AccountProfileQry(Sesskey);
        }
        
        public System.Threading.Tasks.Task<api_AccountProfileQryResponse> AccountProfileQryAsync(string Sesskey) {
            return base.Channel.AccountProfileQryAsync(Sesskey);
        }
        
        public api_AccountSettingsQryResponse AccountSettingsQry(string SessKey) {
            return base.Channel.AccountSettingsQry(SessKey);
        }
        
        public System.Threading.Tasks.Task<api_AccountSettingsQryResponse> AccountSettingsQryAsync(string SessKey) {
            return base.Channel.AccountSettingsQryAsync(SessKey);
        }
        
        public api_DeclineCodeQryResponse DeclineCodeQry(string Sesskey) {
            return base.Channel.DeclineCodeQry(Sesskey);
        }
        
        public System.Threading.Tasks.Task<api_DeclineCodeQryResponse> DeclineCodeQryAsync(string Sesskey) {
            return base.Channel.DeclineCodeQryAsync(Sesskey);
        }
        
        public api_ReceiptDetail_QueryResponse ReceiptDetail_Query(string SessKey, int TxID) {
            return base.Channel.ReceiptDetail_Query(SessKey, TxID);
        }
        
        public System.Threading.Tasks.Task<api_ReceiptDetail_QueryResponse> ReceiptDetail_QueryAsync(string SessKey, int TxID) {
            return base.Channel.ReceiptDetail_QueryAsync(SessKey, TxID);
        }
        
        public api_SMSPaymentResponse SMSPayment(string SessKey, api_SMSPayment PaymentObject) {
            return base.Channel.SMSPayment(SessKey, PaymentObject);
        }
        
        public System.Threading.Tasks.Task<api_SMSPaymentResponse> SMSPaymentAsync(string SessKey, api_SMSPayment PaymentObject) {
            return base.Channel.SMSPaymentAsync(SessKey, PaymentObject);
        }
        
        public api_SendEmailResponse SendEmail(string SessKey, api_MailMessage Msg) {
            return base.Channel.SendEmail(SessKey, Msg);
        }
        
        public System.Threading.Tasks.Task<api_SendEmailResponse> SendEmailAsync(string SessKey, api_MailMessage Msg) {
            return base.Channel.SendEmailAsync(SessKey, Msg);
        }
    }
}
