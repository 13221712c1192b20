namespace FrameworkBO.CardProc {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="api_ReceiptDetail", Namespace="http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    [System.SerializableAttribute()]
    public class api_ReceiptDetail : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ACField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ARCField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AcctHolderIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CardHolderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CardNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CardTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int EndCustIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EndCustomerField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EntryTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchCityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchDescripField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchEmailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchPhoneField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchStateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchTIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MerchZipField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RefIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TSIField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TVRField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal TxAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime TxDateTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TxIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TxStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TxTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TxnCodeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AC {
            get {
                return this.ACField;
            }
            set {
                if ((object.ReferenceEquals(this.ACField, value) != true)) {
                    this.ACField = value;
                    this.RaisePropertyChanged("AC");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AID {
            get {
                return this.AIDField;
            }
            set {
                if ((object.ReferenceEquals(this.AIDField, value) != true)) {
                    this.AIDField = value;
                    this.RaisePropertyChanged("AID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ARC {
            get {
                return this.ARCField;
            }
            set {
                if ((object.ReferenceEquals(this.ARCField, value) != true)) {
                    this.ARCField = value;
                    this.RaisePropertyChanged("ARC");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int AcctHolderID {
            get {
                return this.AcctHolderIDField;
            }
            set {
                if ((this.AcctHolderIDField.Equals(value) != true)) {
                    this.AcctHolderIDField = value;
                    this.RaisePropertyChanged("AcctHolderID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string CardHolder {
            get {
                return this.CardHolderField;
            }
            set {
                if ((object.ReferenceEquals(this.CardHolderField, value) != true)) {
                    this.CardHolderField = value;
                    this.RaisePropertyChanged("CardHolder");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string CardNumber {
            get {
                return this.CardNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.CardNumberField, value) != true)) {
                    this.CardNumberField = value;
                    this.RaisePropertyChanged("CardNumber");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string CardType {
            get {
                return this.CardTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.CardTypeField, value) != true)) {
                    this.CardTypeField = value;
                    this.RaisePropertyChanged("CardType");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int EndCustID {
            get {
                return this.EndCustIDField;
            }
            set {
                if ((this.EndCustIDField.Equals(value) != true)) {
                    this.EndCustIDField = value;
                    this.RaisePropertyChanged("EndCustID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string EndCustomer {
            get {
                return this.EndCustomerField;
            }
            set {
                if ((object.ReferenceEquals(this.EndCustomerField, value) != true)) {
                    this.EndCustomerField = value;
                    this.RaisePropertyChanged("EndCustomer");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string EntryType {
            get {
                return this.EntryTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.EntryTypeField, value) != true)) {
                    this.EntryTypeField = value;
                    this.RaisePropertyChanged("EntryType");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchAddress {
            get {
                return this.MerchAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchAddressField, value) != true)) {
                    this.MerchAddressField = value;
                    this.RaisePropertyChanged("MerchAddress");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchCity {
            get {
                return this.MerchCityField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchCityField, value) != true)) {
                    this.MerchCityField = value;
                    this.RaisePropertyChanged("MerchCity");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchDescrip {
            get {
                return this.MerchDescripField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchDescripField, value) != true)) {
                    this.MerchDescripField = value;
                    this.RaisePropertyChanged("MerchDescrip");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchEmail {
            get {
                return this.MerchEmailField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchEmailField, value) != true)) {
                    this.MerchEmailField = value;
                    this.RaisePropertyChanged("MerchEmail");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchNumber {
            get {
                return this.MerchNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchNumberField, value) != true)) {
                    this.MerchNumberField = value;
                    this.RaisePropertyChanged("MerchNumber");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchPhone {
            get {
                return this.MerchPhoneField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchPhoneField, value) != true)) {
                    this.MerchPhoneField = value;
                    this.RaisePropertyChanged("MerchPhone");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchState {
            get {
                return this.MerchStateField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchStateField, value) != true)) {
                    this.MerchStateField = value;
                    this.RaisePropertyChanged("MerchState");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchTID {
            get {
                return this.MerchTIDField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchTIDField, value) != true)) {
                    this.MerchTIDField = value;
                    this.RaisePropertyChanged("MerchTID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchZip {
            get {
                return this.MerchZipField;
            }
            set {
                if ((object.ReferenceEquals(this.MerchZipField, value) != true)) {
                    this.MerchZipField = value;
                    this.RaisePropertyChanged("MerchZip");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RefID {
            get {
                return this.RefIDField;
            }
            set {
                if ((object.ReferenceEquals(this.RefIDField, value) != true)) {
                    this.RefIDField = value;
                    this.RaisePropertyChanged("RefID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TSI {
            get {
                return this.TSIField;
            }
            set {
                if ((object.ReferenceEquals(this.TSIField, value) != true)) {
                    this.TSIField = value;
                    this.RaisePropertyChanged("TSI");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TVR {
            get {
                return this.TVRField;
            }
            set {
                if ((object.ReferenceEquals(this.TVRField, value) != true)) {
                    this.TVRField = value;
                    this.RaisePropertyChanged("TVR");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal TxAmount {
            get {
                return this.TxAmountField;
            }
            set {
                if ((this.TxAmountField.Equals(value) != true)) {
                    this.TxAmountField = value;
                    this.RaisePropertyChanged("TxAmount");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime TxDateTime {
            get {
                return this.TxDateTimeField;
            }
            set {
                if ((this.TxDateTimeField.Equals(value) != true)) {
                    this.TxDateTimeField = value;
                    this.RaisePropertyChanged("TxDateTime");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int TxID {
            get {
                return this.TxIDField;
            }
            set {
                if ((this.TxIDField.Equals(value) != true)) {
                    this.TxIDField = value;
                    this.RaisePropertyChanged("TxID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TxStatus {
            get {
                return this.TxStatusField;
            }
            set {
                if ((object.ReferenceEquals(this.TxStatusField, value) != true)) {
                    this.TxStatusField = value;
                    this.RaisePropertyChanged("TxStatus");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TxType {
            get {
                return this.TxTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.TxTypeField, value) != true)) {
                    this.TxTypeField = value;
                    this.RaisePropertyChanged("TxType");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TxnCode {
            get {
                return this.TxnCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.TxnCodeField, value) != true)) {
                    this.TxnCodeField = value;
                    this.RaisePropertyChanged("TxnCode");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="api_SMSPayment", Namespace="http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    [System.SerializableAttribute()]
    public class api_SMSPayment : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AcctHolderIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ConsentIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DueOnField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EINDEXField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime ExpiresOnField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MerchIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageBodyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OptParamField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private FrameworkBO.CardProc.api_Person PersonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private FrameworkBO.CardProc.api_Question[] QuestionsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RPGUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RedirectURLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RefIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SingleUseField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TXIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WidgetURLField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int AcctHolderID {
            get {
                return this.AcctHolderIDField;
            }
            set {
                if ((this.AcctHolderIDField.Equals(value) != true)) {
                    this.AcctHolderIDField = value;
                    this.RaisePropertyChanged("AcctHolderID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Amount {
            get {
                return this.AmountField;
            }
            set {
                if ((this.AmountField.Equals(value) != true)) {
                    this.AmountField = value;
                    this.RaisePropertyChanged("Amount");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ConsentID {
            get {
                return this.ConsentIDField;
            }
            set {
                if ((this.ConsentIDField.Equals(value) != true)) {
                    this.ConsentIDField = value;
                    this.RaisePropertyChanged("ConsentID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DueOn {
            get {
                return this.DueOnField;
            }
            set {
                if ((this.DueOnField.Equals(value) != true)) {
                    this.DueOnField = value;
                    this.RaisePropertyChanged("DueOn");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string EINDEX {
            get {
                return this.EINDEXField;
            }
            set {
                if ((object.ReferenceEquals(this.EINDEXField, value) != true)) {
                    this.EINDEXField = value;
                    this.RaisePropertyChanged("EINDEX");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ExpiresOn {
            get {
                return this.ExpiresOnField;
            }
            set {
                if ((this.ExpiresOnField.Equals(value) != true)) {
                    this.ExpiresOnField = value;
                    this.RaisePropertyChanged("ExpiresOn");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int MerchID {
            get {
                return this.MerchIDField;
            }
            set {
                if ((this.MerchIDField.Equals(value) != true)) {
                    this.MerchIDField = value;
                    this.RaisePropertyChanged("MerchID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MessageBody {
            get {
                return this.MessageBodyField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageBodyField, value) != true)) {
                    this.MessageBodyField = value;
                    this.RaisePropertyChanged("MessageBody");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MessageType {
            get {
                return this.MessageTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageTypeField, value) != true)) {
                    this.MessageTypeField = value;
                    this.RaisePropertyChanged("MessageType");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string OptParam {
            get {
                return this.OptParamField;
            }
            set {
                if ((object.ReferenceEquals(this.OptParamField, value) != true)) {
                    this.OptParamField = value;
                    this.RaisePropertyChanged("OptParam");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public FrameworkBO.CardProc.api_Person Person {
            get {
                return this.PersonField;
            }
            set {
                if ((object.ReferenceEquals(this.PersonField, value) != true)) {
                    this.PersonField = value;
                    this.RaisePropertyChanged("Person");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public FrameworkBO.CardProc.api_Question[] Questions {
            get {
                return this.QuestionsField;
            }
            set {
                if ((object.ReferenceEquals(this.QuestionsField, value) != true)) {
                    this.QuestionsField = value;
                    this.RaisePropertyChanged("Questions");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RPGUID {
            get {
                return this.RPGUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.RPGUIDField, value) != true)) {
                    this.RPGUIDField = value;
                    this.RaisePropertyChanged("RPGUID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RedirectURL {
            get {
                return this.RedirectURLField;
            }
            set {
                if ((object.ReferenceEquals(this.RedirectURLField, value) != true)) {
                    this.RedirectURLField = value;
                    this.RaisePropertyChanged("RedirectURL");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RefID {
            get {
                return this.RefIDField;
            }
            set {
                if ((object.ReferenceEquals(this.RefIDField, value) != true)) {
                    this.RefIDField = value;
                    this.RaisePropertyChanged("RefID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool SingleUse {
            get {
                return this.SingleUseField;
            }
            set {
                if ((this.SingleUseField.Equals(value) != true)) {
                    this.SingleUseField = value;
                    this.RaisePropertyChanged("SingleUse");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int TXID {
            get {
                return this.TXIDField;
            }
            set {
                if ((this.TXIDField.Equals(value) != true)) {
                    this.TXIDField = value;
                    this.RaisePropertyChanged("TXID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string WType {
            get {
                return this.WTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.WTypeField, value) != true)) {
                    this.WTypeField = value;
                    this.RaisePropertyChanged("WType");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string WidgetURL {
            get {
                return this.WidgetURLField;
            }
            set {
                if ((object.ReferenceEquals(this.WidgetURLField, value) != true)) {
                    this.WidgetURLField = value;
                    this.RaisePropertyChanged("WidgetURL");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="api_Question", Namespace="http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    [System.SerializableAttribute()]
    public class api_Question : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AnswerField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string QuestionField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Answer {
            get {
                return this.AnswerField;
            }
            set {
                if ((object.ReferenceEquals(this.AnswerField, value) != true)) {
                    this.AnswerField = value;
                    this.RaisePropertyChanged("Answer");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Question {
            get {
                return this.QuestionField;
            }
            set {
                if ((object.ReferenceEquals(this.QuestionField, value) != true)) {
                    this.QuestionField = value;
                    this.RaisePropertyChanged("Question");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="api_SMSPaymentResponse", Namespace="http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    [System.SerializableAttribute()]
    public class api_SMSPaymentResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ErrCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ErrMsgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool FunctionOkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PaymentUrlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RespMsgField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ErrCode {
            get {
                return this.ErrCodeField;
            }
            set {
                if ((this.ErrCodeField.Equals(value) != true)) {
                    this.ErrCodeField = value;
                    this.RaisePropertyChanged("ErrCode");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ErrMsg {
            get {
                return this.ErrMsgField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrMsgField, value) != true)) {
                    this.ErrMsgField = value;
                    this.RaisePropertyChanged("ErrMsg");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool FunctionOk {
            get {
                return this.FunctionOkField;
            }
            set {
                if ((this.FunctionOkField.Equals(value) != true)) {
                    this.FunctionOkField = value;
                    this.RaisePropertyChanged("FunctionOk");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PaymentUrl {
            get {
                return this.PaymentUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.PaymentUrlField, value) != true)) {
                    this.PaymentUrlField = value;
                    this.RaisePropertyChanged("PaymentUrl");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RespMsg {
            get {
                return this.RespMsgField;
            }
            set {
                if ((object.ReferenceEquals(this.RespMsgField, value) != true)) {
                    this.RespMsgField = value;
                    this.RaisePropertyChanged("RespMsg");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="api_MailMessage", Namespace="http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    [System.SerializableAttribute()]
    public class api_MailMessage : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BodyContentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BodyTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FromAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SubjectField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ToAddressField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string BodyContent {
            get {
                return this.BodyContentField;
            }
            set {
                if ((object.ReferenceEquals(this.BodyContentField, value) != true)) {
                    this.BodyContentField = value;
                    this.RaisePropertyChanged("BodyContent");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string BodyType {
            get {
                return this.BodyTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.BodyTypeField, value) != true)) {
                    this.BodyTypeField = value;
                    this.RaisePropertyChanged("BodyType");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FromAddress {
            get {
                return this.FromAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.FromAddressField, value) != true)) {
                    this.FromAddressField = value;
                    this.RaisePropertyChanged("FromAddress");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Subject {
            get {
                return this.SubjectField;
            }
            set {
                if ((object.ReferenceEquals(this.SubjectField, value) != true)) {
                    this.SubjectField = value;
                    this.RaisePropertyChanged("Subject");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ToAddress {
            get {
                return this.ToAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.ToAddressField, value) != true)) {
                    this.ToAddressField = value;
                    this.RaisePropertyChanged("ToAddress");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="api_SendEmailResponse", Namespace="http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    [System.SerializableAttribute()]
    public class api_SendEmailResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ErrCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ErrMsgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool FunctionOkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RespMsgField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ErrCode {
            get {
                return this.ErrCodeField;
            }
            set {
                if ((this.ErrCodeField.Equals(value) != true)) {
                    this.ErrCodeField = value;
                    this.RaisePropertyChanged("ErrCode");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ErrMsg {
            get {
                return this.ErrMsgField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrMsgField, value) != true)) {
                    this.ErrMsgField = value;
                    this.RaisePropertyChanged("ErrMsg");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool FunctionOk {
            get {
                return this.FunctionOkField;
            }
            set {
                if ((this.FunctionOkField.Equals(value) != true)) {
                    this.FunctionOkField = value;
                    this.RaisePropertyChanged("FunctionOk");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RespMsg {
            get {
                return this.RespMsgField;
            }
            set {
                if ((object.ReferenceEquals(this.RespMsgField, value) != true)) {
                    this.RespMsgField = value;
                    this.RaisePropertyChanged("RespMsg");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
