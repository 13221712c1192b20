// Stands in for the card processor's web service (the WCF service behind the "EasyPay AuthenticateApiCredentialsUri"
// setting, contract ICardProcess, SOAP 1.1 over basic HTTP, actions http://tempuri.org/ICardProcess/<Op>).
// It listens on 127.0.0.1 and does the processor's plain work on an in-memory store: sessions from Authenticate,
// annual consents (seeded by the test with AddConsent; queried plain or with their remaining amounts), charges against them, transaction detail, void of open
// transactions, credits against settled ones, and the single-letter filter queries the product sends
// ("(A=merch)&&(B=status)&&(C>'MM/dd/yyyy')&&(D LIKE 'x%')"); consents are modified (a "-1" or negative value keeps
// the field), cancelled and summed up (stats from their transactions). Recurring consents (seeded with
// AddRecurringConsent) carry a schedule of payments that can be queried, moved, re-priced and cancelled; the
// processor's daily run (ProcessScheduledPayments, a test's own call) charges the lines that are due. A selective
// settlement closes the listed open transactions of a merchant into a batch, which the batch log query reports.
// Receipts are written from the store: a transaction's, or a consent's agreement, in the recipient's copies.
// Reply fields are written in ordinal order, as WCF's DataContractSerializer reads them. Other operations get a
// SOAP fault.
// It also serves the payment widget (the "EasyPay WebWidgetBaseUri" and "EasyPay WebWidgetEncryptionKey" settings
// point at WidgetUrl and WidgetEncryptionKey): a GET of a widget link, whose fields are Triple-DES encrypted, stands
// for the cardholder's visit and answers the widget's return value "status|id|amount|card mask|card type|message".
// Nobody pays on the stand-in's page: the answer is DECLINED, unless a test's own call (ApproveNextWidgetPayment)
// says the next visit pays, which then records the transaction (one-time payment) or the consent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Stubs.CardProcessor
{
    /// <summary>An annual card consent the processor holds.</summary>
    public class CardConsent
    {
        public int ID { get; set; }
        public int MerchID { get; set; }
        public string RPGUID { get; set; }
        public string CustomerRefID { get; set; }
        public string AcctHolderFirstName { get; set; }
        public string AcctHolderLastName { get; set; }
        public string AcctMask { get; set; }
        public string CardType { get; set; }
        public string ServiceDescrip { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime CreatedOn { get; set; }
        public decimal LimitPerCharge { get; set; }
        public decimal LimitLifeTime { get; set; }
        public int NumDays { get; set; }
        public bool IsEnabled { get; set; } = true;
        public DateTime CardExpDate { get; set; }
        public string Email { get; set; }
        public string Zip { get; set; }
        public DateTime ModifiedOn { get; set; }
    }

    /// <summary>A recurring-payment consent: NumPayments payments of PaymentAmt, one a Period (WEEKLY, BIWEEKLY, MONTHLY,
    /// QUARTERLY or ANNUALLY) from StartDate, kept as its schedule.</summary>
    public class CardRecurringConsent : CardConsent
    {
        public decimal PaymentAmt { get; set; }
        public int NumPayments { get; set; }
        public string Period { get; set; } = "MONTHLY";
        public List<CardScheduledPayment> Schedule { get; } = new List<CardScheduledPayment>();
    }

    /// <summary>One payment of a recurring consent's schedule. RStatus: S scheduled, P paid, F failed, C cancelled.</summary>
    public class CardScheduledPayment
    {
        public int ID { get; set; }
        public int PaymentNum { get; set; }
        public DateTime DueOn { get; set; }
        public decimal PaymentAmt { get; set; }
        public string RStatus { get; set; } = "S";
        public int TxID { get; set; }
        public int Tries { get; set; }
    }

    /// <summary>A settlement batch the processor closed.</summary>
    public class CardBatchLog
    {
        public int ID { get; set; }
        public int MerchID { get; set; }
        public int BatchNum { get; set; }
        public decimal Amount { get; set; }
        public int Count { get; set; }
        public DateTime OpenedOn { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    /// <summary>A card transaction the processor recorded. Status: 0 open, 1 settled, 2 failed, 3 void, 4 locked;
    /// type: 0 sale, 1 auth only, 2 credit, 3 force, 4 voice, 5 adjust.</summary>
    public class CardTransaction
    {
        public int ID { get; set; }
        public int MerchID { get; set; }
        public int ConsentID { get; set; }
        public int RefTxID { get; set; }
        public int BatchLogID { get; set; }
        public decimal Amount { get; set; }
        public int Status { get; set; }
        public int Type { get; set; }
        public DateTime CreatedOn { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AcctMask { get; set; }
        public string CardType { get; set; }
        public string RPGUID { get; set; }
        public string RefID { get; set; }
    }

    public class CardProcessorStandIn : IDisposable
    {
        private const string Api = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API";
        private static readonly string[] StatusNames = { "OPEN", "SETTLED", "FAILED", "VOID", "LOCKED" };
        private static readonly string[] TypeNames = { "CCSALE", "CCAUTHONLY", "CCCREDIT", "CCFORCE", "CCVOICE", "CCADJUST" };
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly string _acctCode;
        private readonly string _token;
        private readonly HashSet<string> _sessions = new HashSet<string>();
        private Thread _thread;
        private int _nextConsentId = 1000;
        private int _nextTxId = 5000;
        private int _nextSchedId = 9000;
        private int _nextBatchId = 300;
        private readonly Queue<string[]> _widgetApprovals = new Queue<string[]>();

        public List<CardConsent> Consents { get; } = new List<CardConsent>();
        public List<CardTransaction> Transactions { get; } = new List<CardTransaction>();
        public List<CardRecurringConsent> RecurringConsents { get; } = new List<CardRecurringConsent>();
        public List<CardBatchLog> BatchLogs { get; } = new List<CardBatchLog>();
        /// <summary>Every operation the stand-in was asked for, in order.</summary>
        public List<string> Calls { get; } = new List<string>();
        /// <summary>The address to put in the "EasyPay AuthenticateApiCredentialsUri" setting.</summary>
        public string Url { get; private set; }
        /// <summary>The payment widget's address, for the "EasyPay WebWidgetBaseUri" setting.</summary>
        public string WidgetUrl { get; private set; }
        /// <summary>The widget's Triple-DES key (24 ASCII characters), for the "EasyPay WebWidgetEncryptionKey" setting.</summary>
        public string WidgetEncryptionKey { get; } = Guid.NewGuid().ToString("N").Substring(0, 24);

        /// <summary>Sessions open only for this account code and token (both null: any non-empty pair).</summary>
        public CardProcessorStandIn(string acctCode = null, string token = null)
        {
            _acctCode = acctCode;
            _token = token;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/CardProcess.svc";
            WidgetUrl = "http://127.0.0.1:" + port + "/Widget/Default.aspx?";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public CardConsent AddConsent(CardConsent consent)
        {
            lock (_lock)
            {
                consent.ID = consent.ID != 0 ? consent.ID : ++_nextConsentId;
                if (consent.CreatedOn == default(DateTime)) consent.CreatedOn = DateTime.Now;
                Consents.Add(consent);
                return consent;
            }
        }

        /// <summary>A recurring consent with its schedule: one payment a period from its start date.</summary>
        public CardRecurringConsent AddRecurringConsent(CardRecurringConsent consent)
        {
            lock (_lock)
            {
                consent.ID = consent.ID != 0 ? consent.ID : ++_nextConsentId;
                if (consent.CreatedOn == default(DateTime)) consent.CreatedOn = DateTime.Now;
                for (int i = 0; i < consent.NumPayments; i++)
                    consent.Schedule.Add(new CardScheduledPayment { ID = ++_nextSchedId, PaymentNum = i + 1, DueOn = Step(consent.StartDate, consent.Period, i), PaymentAmt = consent.PaymentAmt });
                consent.EndDate = consent.Schedule.Count > 0 ? consent.Schedule.Last().DueOn : consent.StartDate;
                RecurringConsents.Add(consent);
                return consent;
            }
        }

        /// <summary>The processor's daily run: charges every scheduled payment of an enabled consent due by that day.</summary>
        public void ProcessScheduledPayments(DateTime through)
        {
            lock (_lock)
                foreach (var c in RecurringConsents.Where(x => x.IsEnabled))
                    foreach (var line in c.Schedule.Where(l => l.RStatus == "S" && l.DueOn.Date <= through.Date))
                    {
                        // Each due line is charged and marked paid here and never marked F
                        // (failed), whereas the processor's run can have a card refused.
                        var tx = NewTx(c.MerchID, c.ID, line.PaymentAmt, 0, null);
                        tx.FirstName = c.AcctHolderFirstName; tx.LastName = c.AcctHolderLastName; tx.AcctMask = c.AcctMask; tx.CardType = c.CardType; tx.RPGUID = c.RPGUID; tx.RefID = c.CustomerRefID;
                        line.TxID = tx.ID; line.RStatus = "P"; line.Tries++;
                    }
        }

        private static DateTime Step(DateTime start, string period, int n)
        {
            switch ((period ?? string.Empty).ToUpperInvariant())
            {
                case "WEEKLY": return start.AddDays(7 * n);
                case "BIWEEKLY": return start.AddDays(14 * n);
                case "QUARTERLY": return start.AddMonths(3 * n);
                case "ANNUALLY": return start.AddYears(n);
                default: return start.AddMonths(n);
            }
        }

        private CardBatchLog CloseBatch(List<CardTransaction> open, int merchId)
        {
            var batch = new CardBatchLog
            {
                ID = ++_nextBatchId, MerchID = merchId, BatchNum = BatchLogs.Count(b => b.MerchID == merchId) + 1, Count = open.Count,
                Amount = open.Sum(t => t.Type == 2 ? -t.Amount : t.Amount), OpenedOn = open.Min(t => t.CreatedOn), CreatedOn = DateTime.Now
            };
            foreach (var tx in open) { tx.Status = 1; tx.BatchLogID = batch.ID; }
            BatchLogs.Add(batch);
            return batch;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch { return; }
                try { Handle(context); } catch (Exception ex) { Write(context, 500, Fault(ex.Message)); }
            }
        }

        /// <summary>The next visit of a widget link pays (or consents) with this card.</summary>
        public void ApproveNextWidgetPayment(string acctMask, string cardType)
        {
            lock (_lock) _widgetApprovals.Enqueue(new[] { acctMask, cardType });
        }

        private void Widget(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string fields;
            using (var des = new System.Security.Cryptography.TripleDESCryptoServiceProvider { Key = Encoding.ASCII.GetBytes(WidgetEncryptionKey), IV = Convert.FromBase64String(query["IV"]) })
            {
                byte[] data = Convert.FromBase64String(query["Data"]);
                fields = Encoding.ASCII.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
            var f = fields.Split('&').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty);
            decimal amount = decimal.Parse(f["Amount"], CultureInfo.InvariantCulture);
            string answer;
            lock (_lock)
            {
                Calls.Add("Widget " + f["Widget"]);
                if (!_sessions.Contains(f["SessKey"]))
                    answer = "DECLINED|0|" + f["Amount"] + "|||Invalid session key";
                else if (_widgetApprovals.Count == 0)
                    answer = "DECLINED|0|" + f["Amount"] + "|||Not paid";
                else
                {
                    string[] card = _widgetApprovals.Dequeue();
                    int id;
                    if (f["Widget"] == "OneTime")
                    {
                        id = ++_nextTxId;
                        Transactions.Add(new CardTransaction { ID = id, MerchID = int.Parse(f["MerchID"]), Amount = amount, CreatedOn = DateTime.Now, RPGUID = f["RPGUID"], AcctMask = card[0], CardType = card[1] });
                    }
                    else
                    {
                        id = ++_nextConsentId;
                        var consent = f["Widget"] == "Recurring" ? new CardRecurringConsent() : new CardConsent();
                        consent.ID = id; consent.MerchID = int.Parse(f["MerchID"]); consent.RPGUID = f["RPGUID"]; consent.AcctMask = card[0]; consent.CardType = card[1];
                        consent.ServiceDescrip = f["Note"]; consent.StartDate = DateTime.Today; consent.EndDate = DateTime.Today.AddYears(1); consent.CreatedOn = DateTime.Now;
                        if (consent is CardRecurringConsent) RecurringConsents.Add((CardRecurringConsent)consent); else Consents.Add(consent);
                    }
                    answer = "APPROVED|" + id + "|" + f["Amount"] + "|" + card[0] + "|" + card[1] + "|Approved";
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            if (context.Request.Url.AbsolutePath.StartsWith("/Widget/", StringComparison.OrdinalIgnoreCase))
            {
                Widget(context);
                return;
            }
            string action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            string op = action.Substring(action.LastIndexOf('/') + 1);
            XDocument request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) request = XDocument.Parse(reader.ReadToEnd());
            var body = request.Root.Elements().First(e => e.Name.LocalName == "Body").Elements().First();
            var args = body.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value, StringComparer.OrdinalIgnoreCase);
            Dictionary<string, object> result;
            lock (_lock)
            {
                Calls.Add(op);
                result = Dispatch(op, args, body);
            }
            if (result == null) { Write(context, 500, Fault("The operation '" + op + "' is not offered by the stand-in.")); return; }
            var ns = XNamespace.Get("http://tempuri.org/");
            XNamespace s = "http://schemas.xmlsoap.org/soap/envelope/";
            var resultElement = new XElement(ns + (op + "Result"), new XAttribute(XNamespace.Xmlns + "a", Api), new XAttribute(XNamespace.Xmlns + "i", "http://www.w3.org/2001/XMLSchema-instance"));
            AddFields(resultElement, result);
            var envelope = new XElement(s + "Envelope", new XAttribute(XNamespace.Xmlns + "s", s.NamespaceName), new XElement(s + "Body", new XElement(ns + (op + "Response"), resultElement)));
            Write(context, 200, envelope.ToString(SaveOptions.DisableFormatting));
        }

        private Dictionary<string, object> Dispatch(string op, Dictionary<string, string> a, XElement body)
        {
            if (op == "Authenticate")
            {
                string code = Arg(a, "AcctCode"), token = Arg(a, "Token");
                bool ok = _acctCode == null ? !string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(token) : code == _acctCode && token == _token;
                if (!ok) return Reply(false, 1, "Invalid credentials");
                string key = Guid.NewGuid().ToString("N");
                _sessions.Add(key);
                var auth = Reply(true, 0, null);
                auth["SessKey"] = key;
                // The expiry time is only reported: a key added here stays valid until Dispose,
                // whereas the processor refuses a session once it has expired.
                auth["SessExpire"] = DateTime.Now.AddMinutes(20).ToString("o", CultureInfo.InvariantCulture);
                return auth;
            }
            var known = new[] { "ConsentAnnual_ProcPayment_Alt", "ConsentAnnual_ProcPayment", "Transaction_FullDetail", "Transaction_Void", "Transaction_ApplyCredit", "Transaction_Query", "ConsentAnnual_Query", "ConsentAnnual_Query_Apr", "ConsentAnnual_FullDetail",
                "ConsentAnnual_Stats", "ConsentAnnual_Modify", "ConsentAnnual_Cancel", "ConsentRecurring_Query", "ConsentRecurring_FullDetail", "ConsentRecurring_Modify",
                "ConsentRecurring_Cancel", "RecurringSchedule_Query", "RecurringSchedule_Modify", "RecurringSchedule_Cancel", "Settlement_ExecuteBatch_Selective", "Batch_Log_Query",
                "ReceiptGenerate", "ReceiptGenerate_DS" };
            if (!known.Contains(op)) return null;
            if (!_sessions.Contains(Arg(a, "SessKey") ?? string.Empty)) return Reply(false, 2, "Invalid session key");
            switch (op)
            {
                case "ConsentAnnual_ProcPayment":
                case "ConsentAnnual_ProcPayment_Alt": return Charge(Int(a, "ConsentID"), Dec(a, "ProcessAmount"), Int(a, "AlternateMerchID"));
                case "Transaction_FullDetail":
                {
                    var tx = Transactions.FirstOrDefault(t => t.ID == Int(a, "TxID"));
                    if (tx == null) return Reply(false, 3, "Transaction not found");
                    var r = Reply(true, 0, null); r["Transaction"] = TxFields(tx); return r;
                }
                case "Transaction_Void":
                {
                    var tx = Transactions.FirstOrDefault(t => t.ID == Int(a, "TxID"));
                    if (tx == null) return Reply(false, 3, "Transaction not found");
                    bool ok = tx.Status == 0;
                    if (ok) tx.Status = 3;
                    var r = Reply(true, 0, ok ? "VOIDED" : "Only an open transaction can be voided"); r["TxApproved"] = ok; r["TxID"] = tx.ID; return r;
                }
                case "Transaction_ApplyCredit":
                {
                    var tx = Transactions.FirstOrDefault(t => t.ID == Int(a, "TxID"));
                    if (tx == null) return Reply(false, 3, "Transaction not found");
                    decimal amount = Dec(a, "CreditAmout");
                    decimal credited = Transactions.Where(t => t.RefTxID == tx.ID && t.Type == 2 && t.Status != 3).Sum(t => t.Amount);
                    var r = Reply(true, 0, null);
                    if (tx.Status != 1 || amount <= 0 || amount > tx.Amount - credited)
                    {
                        r["RespMsg"] = tx.Status != 1 ? "Only a settled transaction can be credited" : "Credit amount exceeds the amount left on the transaction";
                        r["TxApproved"] = false; r["TxID"] = 0; return r;
                    }
                    var credit = NewTx(tx.MerchID, tx.ConsentID, amount, 2, tx);
                    credit.RefTxID = tx.ID;
                    r["RespMsg"] = "APPROVED"; r["TxApproved"] = true; r["TxID"] = credit.ID; return r;
                }
                case "Transaction_Query": return Listed(Arg(a, "Query"), Transactions, TxField, TxFields, "Transactions", "api_Transaction");
                case "ConsentAnnual_Query": return Listed(Arg(a, "Query"), Consents, ConsentField, ConsentFields, "Consents", "api_ConsentAnnual");
                case "ConsentAnnual_Query_Apr": return Listed(Arg(a, "Query"), Consents, ConsentField, AprFields, "Consents", "api_ConsentAnnual_APR");
                case "ConsentAnnual_Stats":
                {
                    var c = Consents.FirstOrDefault(x => x.ID == Int(a, "ConsentID"));
                    if (c == null) return Reply(false, 4, "Consent not found");
                    var charges = Transactions.Where(t => t.ConsentID == c.ID && t.Type == 0).OrderBy(t => t.CreatedOn).ToList();
                    var live = charges.Where(t => t.Status != 3 && t.Status != 2).ToList();
                    var settled = charges.Where(t => t.Status == 1).ToList();
                    var open = charges.Where(t => t.Status == 0).ToList();
                    string failed = charges.Count(t => t.Status == 2).ToString(CultureInfo.InvariantCulture);
                    var r = Reply(true, 0, null);
                    r["Stats"] = new Dictionary<string, object>
                    {
                        { "FirstChargeAttempt", charges.Count > 0 ? charges[0].CreatedOn.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) : string.Empty },
                        { "ID", c.ID }, { "IsEnabled", c.IsEnabled }, { "LastChargeAmount", charges.Count > 0 ? charges.Last().Amount : 0m },
                        { "LastChargeAttempt", charges.Count > 0 ? charges.Last().CreatedOn.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) : string.Empty },
                        { "LastSettledAmount", settled.Count > 0 ? settled.Last().Amount : 0m }, { "LimitLifeTime", c.LimitLifeTime },
                        { "NumChargeAttempts", charges.Count.ToString(CultureInfo.InvariantCulture) }, { "NumFailed", failed },
                        { "NumFailedAttempts", failed }, { "NumOpen", open.Count.ToString(CultureInfo.InvariantCulture) },
                        { "NumSettled", settled.Count.ToString(CultureInfo.InvariantCulture) }, { "NumTx", charges.Count },
                        { "RemainingInConsent", c.LimitLifeTime > 0 ? c.LimitLifeTime - live.Sum(t => t.Amount) : 0m },
                        { "TotalDollarsOpen", open.Sum(t => t.Amount) }, { "TotalDollarsSettled", settled.Sum(t => t.Amount) },
                    };
                    return r;
                }
                case "ConsentAnnual_Modify":
                case "ConsentRecurring_Modify":
                {
                    CardConsent c = op == "ConsentAnnual_Modify" ? Consents.FirstOrDefault(x => x.ID == Int(a, "ConsentID")) : RecurringConsents.FirstOrDefault(x => x.ID == Int(a, "ConsentID"));
                    if (c == null) return Reply(false, 4, "Consent not found");
                    if (!c.IsEnabled) return Reply(false, 6, "A cancelled consent cannot be modified");
                    var m = Fields(body, "ConsentMods");
                    int month = Int(m, "ExpMonth"), year = Int(m, "ExpYear");
                    if (month > 12 || (month > 0) != (year > 0)) return Reply(false, 7, "Invalid card expiration");
                    if (month > 0) c.CardExpDate = new DateTime(year < 100 ? 2000 + year : year, month, 1);
                    string v;
                    if ((v = Keep(m, "CustomerRefID")) != null) c.CustomerRefID = v;
                    if ((v = Keep(m, "RPGUID")) != null) c.RPGUID = v;
                    if ((v = Keep(m, "Email")) != null) c.Email = v;
                    if ((v = Keep(m, "Zip")) != null) c.Zip = v;
                    if ((v = Keep(m, "ServiceDescrip")) != null) c.ServiceDescrip = v;
                    if (m.ContainsKey("NumDays") && Int(m, "NumDays") >= 0) c.NumDays = Int(m, "NumDays");
                    if (m.ContainsKey("LimitLifeTime") && Dec(m, "LimitLifeTime") >= 0) c.LimitLifeTime = Dec(m, "LimitLifeTime");
                    if (m.ContainsKey("LimitPerCharge") && Dec(m, "LimitPerCharge") >= 0) c.LimitPerCharge = Dec(m, "LimitPerCharge");
                    c.ModifiedOn = DateTime.Now;
                    return Reply(true, 0, "MODIFIED");
                }
                case "ConsentAnnual_Cancel":
                case "ConsentRecurring_Cancel":
                {
                    var c = op == "ConsentAnnual_Cancel" ? Consents.FirstOrDefault(x => x.ID == Int(a, "ConsentID")) : RecurringConsents.FirstOrDefault(x => x.ID == Int(a, "ConsentID"));
                    if (c == null) return Reply(false, 4, "Consent not found");
                    bool ok = c.IsEnabled;
                    c.IsEnabled = false;
                    c.ModifiedOn = DateTime.Now;
                    var recurring = c as CardRecurringConsent;
                    if (recurring != null) foreach (var line in recurring.Schedule.Where(l => l.RStatus == "S")) line.RStatus = "C";
                    var r = Reply(true, 0, ok ? "CANCELLED" : "The consent was already cancelled"); r["CancelSuccess"] = ok; r["CancelledConsentID"] = ok ? c.ID : 0; return r;
                }
                case "ConsentRecurring_Query": return Listed(Arg(a, "Query"), RecurringConsents, ConsentField, RecurringFields, "Consents", "api_ConsentRecurring");
                case "ConsentRecurring_FullDetail":
                {
                    var c = RecurringConsents.FirstOrDefault(x => x.ID == Int(a, "ConsentID"));
                    if (c == null) return Reply(false, 4, "Consent not found");
                    var r = Reply(true, 0, null);
                    r["ConsentRecurring"] = RecurringFields(c);
                    r["AccounttHolder"] = HolderFields(c);
                    r["EndCustomer"] = new Dictionary<string, object> { { "ClientRefID", c.CustomerRefID }, { "MerchID", c.MerchID } };
                    return r;
                }
                case "RecurringSchedule_Query":
                    return Listed(Arg(a, "Query"), RecurringConsents.SelectMany(c => c.Schedule.Select(l => Tuple.Create(c, l))).OrderBy(x => x.Item2.DueOn),
                        (x, f) => ScheduleField(x.Item1, x.Item2, f), x => LineFields(x.Item1, x.Item2), "Schedule", "api_RecurringSchedLine");
                case "RecurringSchedule_Modify":
                case "RecurringSchedule_Cancel":
                {
                    var c = RecurringConsents.FirstOrDefault(x => x.Schedule.Any(l => l.ID == Int(a, "SchedID")));
                    if (c == null) return Reply(false, 8, "Scheduled payment not found");
                    var line = c.Schedule.First(l => l.ID == Int(a, "SchedID"));
                    if (line.RStatus != "S") return Reply(false, 9, "Only a scheduled payment can be changed");
                    if (op == "RecurringSchedule_Cancel") line.RStatus = "C";
                    else
                    {
                        DateTime due;
                        if (Dec(a, "PaymentAmount") <= 0 || !DateTime.TryParseExact(Arg(a, "DueDate"), "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out due) || due.Date < DateTime.Today)
                            return Reply(false, 10, "Invalid payment amount or due date");
                        line.PaymentAmt = Dec(a, "PaymentAmount");
                        line.DueOn = due;
                    }
                    var r = Reply(true, 0, op == "RecurringSchedule_Cancel" ? "CANCELLED" : "MODIFIED"); r["ScheduledPayment"] = LineFields(c, line); return r;
                }
                case "Settlement_ExecuteBatch_Selective":
                {
                    int merchId = Int(a, "MerchID");
                    var ids = body.Elements().Where(e => e.Name.LocalName == "TransactionIDs").Elements().Select(e => int.Parse(e.Value, CultureInfo.InvariantCulture)).ToList();
                    var open = Transactions.Where(t => t.MerchID == merchId && t.Status == 0 && ids.Contains(t.ID)).ToList();
                    if (open.Count == 0) return Reply(false, 5, "None of the transactions is open at this merchant");
                    var batch = CloseBatch(open, merchId);
                    var r = Reply(true, 0, "APPROVED");
                    r["BatchResult"] = new Dictionary<string, object>
                    {
                        { "BatchClose", batch.CreatedOn.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) }, { "BatchLogID", batch.ID },
                        { "BatchNetAmount", batch.Amount }, { "BatchNum", batch.BatchNum },
                        { "BatchOpen", batch.OpenedOn.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) }, { "BatchTransCount", batch.Count }, { "Code", 0 },
                        { "RemainingUnsettled", Transactions.Count(t => t.MerchID == merchId && t.Status == 0) }, { "ResultText", "APPROVED" }, { "TxLock", 0 },
                    };
                    return r;
                }
                case "Batch_Log_Query":
                    return Listed(Arg(a, "Query"), BatchLogs, (b, f) => f == "A" ? (object)b.MerchID : f == "B" ? (object)1 : f == "C" ? (object)b.CreatedOn : null, b => new Dictionary<string, object>
                    {
                        { "BatchAmt", b.Amount }, { "BatchClose", b.CreatedOn.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) },
                        { "BatchNO", b.BatchNum.ToString(CultureInfo.InvariantCulture) }, { "BatchOpen", b.OpenedOn.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) },
                        { "BatchRecs", b.Count.ToString(CultureInfo.InvariantCulture) }, { "Code", "0" }, { "CreatedBy", "API" }, { "CreatedOn", b.CreatedOn },
                        { "FinishedOn", b.CreatedOn }, { "ID", b.ID }, { "MerchID", b.MerchID }, { "Released", "N" }, { "SettleResp", "APPROVED" }, { "TxLOCK", "N" },
                    }, "BatchLogs", "api_BatchLog");
                case "ReceiptGenerate":
                case "ReceiptGenerate_DS":
                {
                    string html = Receipt(Int(a, "REFID"), Int(a, "Recipient"));
                    if (html == null) return Reply(false, 3, "No transaction or consent with that reference");
                    var r = Reply(true, 0, null); r["ReceiptHtml"] = html; return r;
                }
                default:
                {
                    var c = Consents.FirstOrDefault(x => x.ID == Int(a, "ConsentID"));
                    if (c == null) return Reply(false, 4, "Consent not found");
                    var r = Reply(true, 0, null);
                    r["ConsentAnnual"] = ConsentFields(c);
                    r["AccounttHolder"] = HolderFields(c);
                    r["EndCustomer"] = new Dictionary<string, object> { { "ClientRefID", c.CustomerRefID }, { "MerchID", c.MerchID } };
                    return r;
                }
            }
        }

        private Dictionary<string, object> Charge(int consentId, decimal amount, int alternateMerchId)
        {
            var c = Consents.FirstOrDefault(x => x.ID == consentId);
            if (c == null) return Reply(false, 4, "Consent not found");
            var r = Reply(true, 0, null);
            decimal used = Transactions.Where(t => t.ConsentID == c.ID && t.Type == 0 && t.Status != 3 && t.Status != 2).Sum(t => t.Amount);
            string decline = !c.IsEnabled ? "Consent is not enabled"
                : DateTime.Now < c.StartDate || DateTime.Now.Date > c.EndDate.Date ? "Consent is not in effect"
                : amount <= 0 ? "Invalid amount"
                : c.LimitPerCharge > 0 && amount > c.LimitPerCharge ? "Amount exceeds the consent's limit per charge"
                : c.LimitLifeTime > 0 && used + amount > c.LimitLifeTime ? "Amount exceeds the consent's remaining lifetime limit" : null;
            r["IsPartialApproval"] = false;
            r["RequiresVoiceAuth"] = false;
            if (decline != null)
            {
                r["RespMsg"] = decline; r["TxApproved"] = false; r["TxnCode"] = "05"; r["TxID"] = 0;
                r["ResponseApprovedAmount"] = 0m; r["ResponseAuthorizedAmount"] = 0m;
                return r;
            }
            var tx = NewTx(alternateMerchId > 0 ? alternateMerchId : c.MerchID, c.ID, amount, 0, null);
            tx.FirstName = c.AcctHolderFirstName; tx.LastName = c.AcctHolderLastName; tx.AcctMask = c.AcctMask; tx.CardType = c.CardType; tx.RPGUID = c.RPGUID; tx.RefID = c.CustomerRefID;
            r["RespMsg"] = "APPROVED"; r["TxApproved"] = true; r["TxnCode"] = "00"; r["TxID"] = tx.ID;
            r["ResponseApprovedAmount"] = amount; r["ResponseAuthorizedAmount"] = amount; r["ResponseBalanceAmount"] = 0m;
            // These are fixed values, so the address and card-code checks always report a match
            // here, whereas the processor reports what the card issuer returned for that card.
            r["AVSresult"] = "Y"; r["CVVresult"] = "M";
            return r;
        }

        private CardTransaction NewTx(int merchId, int consentId, decimal amount, int type, CardTransaction from)
        {
            var tx = new CardTransaction { ID = ++_nextTxId, MerchID = merchId, ConsentID = consentId, Amount = amount, Type = type, Status = 0, CreatedOn = DateTime.Now };
            if (from != null) { tx.FirstName = from.FirstName; tx.LastName = from.LastName; tx.AcctMask = from.AcctMask; tx.CardType = from.CardType; tx.RPGUID = from.RPGUID; tx.RefID = from.RefID; }
            Transactions.Add(tx);
            return tx;
        }

        private static Dictionary<string, object> TxFields(CardTransaction t)
        {
            return new Dictionary<string, object>
            {
                { "ACCT_FIRST_NAME", t.FirstName }, { "ACCT_LAST_NAME", t.LastName }, { "ACCT_NO", t.AcctMask }, { "AMOUNT", t.Amount },
                { "BatchLogID", t.BatchLogID }, { "CARD_TYPE", t.CardType }, { "ConsentID", t.ConsentID }, { "CreatedOn", t.CreatedOn },
                { "ID", t.ID }, { "IsLocked", t.Status == 4 }, { "MerchID", t.MerchID }, { "REF_ID", t.RefID }, { "RPGUID", t.RPGUID },
                { "RefTxID", t.RefTxID }, { "TXN_CODE", t.Status == 2 ? "05" : "00" }, { "TXN_DATE", t.CreatedOn.Date }, { "TXN_DATETIME", t.CreatedOn },
                { "TxSTATUS", StatusNames[t.Status] }, { "TxType", TypeNames[t.Type] },
            };
        }

        private static Dictionary<string, object> ConsentFields(CardConsent c)
        {
            return new Dictionary<string, object>
            {
                { "AcctHolderFirstName", c.AcctHolderFirstName }, { "AcctHolderLastName", c.AcctHolderLastName }, { "CreatedOn", c.CreatedOn },
                { "CustomerRefID", c.CustomerRefID }, { "EndDate", c.EndDate }, { "ID", c.ID }, { "IsEnabled", c.IsEnabled },
                { "LimitLifeTime", c.LimitLifeTime }, { "LimitPerCharge", c.LimitPerCharge }, { "MerchID", c.MerchID }, { "NumDays", c.NumDays },
                { "RPGUID", c.RPGUID }, { "ServiceDescrip", c.ServiceDescrip }, { "StartDate", c.StartDate },
            };
        }

        /// <summary>The receipt of a transaction or, where no transaction has that id, the agreement of a consent: the
        /// merchant's copy (recipient 1), the customer's (2) or both (3), as fixed-width lines.</summary>
        private string Receipt(int refId, int recipient)
        {
            var lines = new List<string>();
            var tx = Transactions.FirstOrDefault(t => t.ID == refId);
            CardConsent consent = Consents.FirstOrDefault(c => c.ID == refId) ?? RecurringConsents.FirstOrDefault(c => c.ID == refId);
            if (tx != null)
            {
                lines.Add("MERCHANT " + tx.MerchID);
                lines.Add(tx.CreatedOn.ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture) + "  " + TypeNames[tx.Type] + "  " + StatusNames[tx.Status]);
                lines.Add("TRANSACTION " + tx.ID + (tx.RefTxID != 0 ? "  FOR " + tx.RefTxID : string.Empty));
                lines.Add("CARD " + tx.CardType + " " + tx.AcctMask + "  " + tx.FirstName + " " + tx.LastName);
                lines.Add("AMOUNT " + tx.Amount.ToString("0.00", CultureInfo.InvariantCulture));
            }
            else if (consent != null)
            {
                var recurring = consent as CardRecurringConsent;
                lines.Add("MERCHANT " + consent.MerchID);
                lines.Add((recurring != null ? "RECURRING" : "ANNUAL") + " CONSENT " + consent.ID + (consent.IsEnabled ? string.Empty : "  CANCELLED"));
                lines.Add("CARD " + consent.CardType + " " + consent.AcctMask + "  " + consent.AcctHolderFirstName + " " + consent.AcctHolderLastName);
                lines.Add("FROM " + consent.StartDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + " TO " + consent.EndDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
                lines.Add(recurring != null
                    ? recurring.NumPayments + " " + recurring.Period + " PAYMENTS OF " + recurring.PaymentAmt.ToString("0.00", CultureInfo.InvariantCulture)
                    : "LIMIT PER CHARGE " + consent.LimitPerCharge.ToString("0.00", CultureInfo.InvariantCulture) + "  LIFETIME " + consent.LimitLifeTime.ToString("0.00", CultureInfo.InvariantCulture));
                lines.Add(consent.ServiceDescrip ?? string.Empty);
            }
            else return null;
            var copies = recipient == 2 ? new[] { "CUSTOMER COPY" } : recipient == 3 ? new[] { "MERCHANT COPY", "CUSTOMER COPY" } : new[] { "MERCHANT COPY" };
            var html = new StringBuilder("<html><body>");
            foreach (string copy in copies)
                html.Append("<pre>").Append(System.Net.WebUtility.HtmlEncode(string.Join("\n", new[] { copy }.Concat(lines).Select(l => l.Length > 80 ? l.Substring(0, 80) : l)))).Append("</pre>");
            return html.Append("</body></html>").ToString();
        }

        private static Dictionary<string, object> HolderFields(CardConsent c)
        {
            var holder = new Dictionary<string, object> { { "AcctMask", c.AcctMask }, { "CardType", c.CardType }, { "Email", c.Email }, { "Firstname", c.AcctHolderFirstName }, { "LastName", c.AcctHolderLastName }, { "MerchID", c.MerchID }, { "Zip", c.Zip } };
            if (c.CardExpDate != default(DateTime)) holder["ExpDate"] = c.CardExpDate;
            return holder;
        }

        /// <summary>A recurring consent with what its schedule has paid and has left.</summary>
        private static Dictionary<string, object> RecurringFields(CardRecurringConsent c)
        {
            var paid = c.Schedule.Where(l => l.RStatus == "P").ToList();
            var fields = ConsentFields(c);
            fields.Remove("CustomerRefID"); fields.Remove("LimitLifeTime"); fields.Remove("LimitPerCharge"); fields.Remove("NumDays");
            fields["CustRefID"] = c.CustomerRefID;
            fields["ModifiedOn"] = c.ModifiedOn;
            fields["RAmtPaidSoFar"] = paid.Sum(l => l.PaymentAmt);
            fields["RLastPaymentAmt"] = paid.Count > 0 ? paid.Last().PaymentAmt : 0m;
            fields["RNumPayments"] = c.NumPayments.ToString(CultureInfo.InvariantCulture);
            fields["RPaymentAmt"] = c.PaymentAmt;
            fields["RPeriod"] = c.Period;
            fields["RTotalAmt"] = c.Schedule.Where(l => l.RStatus != "C").Sum(l => l.PaymentAmt);
            return fields;
        }

        private static Dictionary<string, object> LineFields(CardRecurringConsent c, CardScheduledPayment l)
        {
            return new Dictionary<string, object>
            {
                { "AcctNo", 0 }, { "ConsentID", c.ID }, { "DueOn", l.DueOn }, { "ID", l.ID }, { "LastName", c.AcctHolderLastName }, { "MerchID", c.MerchID },
                { "OfTotalPayments", (decimal)c.NumPayments }, { "PaymentAmt", l.PaymentAmt }, { "PaymentNum", l.PaymentNum }, { "Period", c.Period },
                { "RPGUID", c.RPGUID }, { "RStatus", l.RStatus }, { "SchedNum", l.PaymentNum }, { "Tries", l.Tries.ToString(CultureInfo.InvariantCulture) }, { "TxID", l.TxID },
            };
        }

        /// <summary>The schedule query's letters: E merchant, G line, A consent, B status (1 scheduled, 2 paid, 3 failed, 4 cancelled), C due date.</summary>
        private static object ScheduleField(CardRecurringConsent c, CardScheduledPayment l, string letter)
        {
            switch (letter)
            {
                case "E": return c.MerchID; case "G": return l.ID; case "A": return c.ID; case "C": return l.DueOn;
                case "B": return "SPFC".IndexOf(l.RStatus, StringComparison.Ordinal) + 1;
                default: return null;
            }
        }

        /// <summary>A consent as the query with remaining amounts reports it: what its lifetime limit leaves after its charges.</summary>
        private Dictionary<string, object> AprFields(CardConsent c)
        {
            decimal used = Transactions.Where(t => t.ConsentID == c.ID && t.Type == 0 && t.Status != 3 && t.Status != 2).Sum(t => t.Amount);
            return new Dictionary<string, object>
            {
                { "AcctFirstName", c.AcctHolderFirstName }, { "AcctLastName", c.AcctHolderLastName }, { "AcctMask", c.AcctMask }, { "CardType", c.CardType },
                { "CreatedOn", c.CreatedOn }, { "CustomerRefID", c.CustomerRefID }, { "EndDate", c.EndDate },
                { "ExpiredConsent", DateTime.Now.Date > c.EndDate.Date ? "Y" : "N" }, { "ID", c.ID }, { "IsEnabled", c.IsEnabled },
                { "LimitLifeTime", c.LimitLifeTime }, { "LimitPerCharge", c.LimitPerCharge }, { "MerchID", c.MerchID }, { "ModifiedOn", c.CreatedOn },
                { "RPGUID", c.RPGUID }, { "Remaining", c.LimitLifeTime > 0 ? c.LimitLifeTime - used : 0m }, { "StartDate", c.StartDate },
            };
        }

        private static object TxField(CardTransaction t, string letter)
        {
            switch (letter)
            {
                case "A": return t.MerchID; case "B": return t.Status; case "K": return t.Type; case "C": return t.CreatedOn;
                case "D": return t.LastName; case "J": return t.FirstName; case "P": return t.ConsentID; case "F": return t.BatchLogID;
                default: return null;
            }
        }

        private static object ConsentField(CardConsent c, string letter)
        {
            switch (letter)
            {
                case "A": return c.MerchID; case "J": return c.RPGUID; case "B": return c.StartDate; case "C": return c.EndDate;
                case "E": return c.CreatedOn; case "D": return c.AcctHolderLastName; case "K": return c.AcctHolderFirstName;
                case "F": return c.CustomerRefID; case "Z": return c.ID; case "G": return c is CardRecurringConsent ? 3 : 1;
                default: return null;
            }
        }

        /// <summary>A query's answer: the items its filter matches, as an array of the item type.</summary>
        private static Dictionary<string, object> Listed<T>(string query, IEnumerable<T> items, Func<T, string, object> field, Func<T, Dictionary<string, object>> fields, string array, string itemName)
        {
            var filter = Parse(query);
            var list = items.Where(x => Matches(filter, f => field(x, f))).Select(fields).ToList();
            var r = Reply(true, 0, null); r["NumRecords"] = list.Count; r[array] = new ArrayOf(itemName, list); return r;
        }

        private class Condition { public string Letter; public string Op; public string Value; }

        private static List<Condition> Parse(string query)
        {
            var list = new List<Condition>();
            foreach (Match m in Regex.Matches(query ?? string.Empty, @"\(\s*([A-Z])\s*(>=|<=|=|>|<| LIKE )\s*('(?:[^']|'')*'|[^)]*)\s*\)"))
            {
                string value = m.Groups[3].Value.Trim();
                if (value.StartsWith("'")) value = value.Substring(1, value.Length - 2).Replace("''", "'");
                list.Add(new Condition { Letter = m.Groups[1].Value, Op = m.Groups[2].Value.Trim(), Value = value });
            }
            return list;
        }

        /// <summary>Every condition must hold; a numeric -1 means "any" (the product's ALL).</summary>
        private static bool Matches(List<Condition> conditions, Func<string, object> field)
        {
            foreach (var c in conditions)
            {
                object v = field(c.Letter);
                if (c.Op == "LIKE")
                {
                    string prefix = c.Value.TrimEnd('%');
                    if (!(v as string ?? string.Empty).StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return false;
                    continue;
                }
                int cmp;
                if (v is DateTime)
                {
                    cmp = ((DateTime)v).CompareTo(DateTime.ParseExact(c.Value, "MM/dd/yyyy", CultureInfo.InvariantCulture));
                }
                else if (v is int)
                {
                    int n = int.Parse(c.Value, CultureInfo.InvariantCulture);
                    if (n == -1 && c.Op == "=") continue;
                    cmp = ((int)v).CompareTo(n);
                }
                else
                {
                    cmp = string.Compare(v as string ?? string.Empty, c.Value, StringComparison.OrdinalIgnoreCase);
                }
                bool ok = c.Op == "=" ? cmp == 0 : c.Op == ">" ? cmp > 0 : c.Op == "<" ? cmp < 0 : c.Op == ">=" ? cmp >= 0 : cmp <= 0;
                if (!ok) return false;
            }
            return true;
        }

        private class ArrayOf
        {
            public ArrayOf(string itemName, List<Dictionary<string, object>> items) { ItemName = itemName; Items = items; }
            public string ItemName; public List<Dictionary<string, object>> Items;
        }

        private static Dictionary<string, object> Reply(bool ok, int errCode, string message)
        {
            return new Dictionary<string, object> { { "ErrCode", errCode }, { "ErrMsg", ok ? null : message }, { "FunctionOk", ok }, { "RespMsg", ok ? message : null } };
        }

        private static void AddFields(XElement parent, Dictionary<string, object> fields)
        {
            XNamespace a = Api;
            foreach (var pair in fields.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                if (pair.Value == null) continue;
                var element = new XElement(a + pair.Key);
                if (pair.Value is Dictionary<string, object>) AddFields(element, (Dictionary<string, object>)pair.Value);
                else if (pair.Value is ArrayOf)
                {
                    var array = (ArrayOf)pair.Value;
                    foreach (var item in array.Items) { var itemElement = new XElement(a + array.ItemName); AddFields(itemElement, item); element.Add(itemElement); }
                }
                else element.Value = Text(pair.Value);
                parent.Add(element);
            }
        }

        private static string Text(object value)
        {
            if (value is bool) return (bool)value ? "true" : "false";
            if (value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            if (value is decimal) return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The fields of an object argument (a consent editor), leaving out those sent as nil.</summary>
        private static Dictionary<string, string> Fields(XElement body, string name)
        {
            var element = body.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            XName nil = XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance");
            return element == null ? new Dictionary<string, string>() : element.Elements().Where(e => (string)e.Attribute(nil) != "true")
                .ToDictionary(e => e.Name.LocalName, e => e.Value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>An editor's text field, or null where it keeps the consent's value (absent, nil or "-1").</summary>
        private static string Keep(Dictionary<string, string> m, string name) { string v = Arg(m, name); return v == null || v == "-1" ? null : v; }

        private static string Arg(Dictionary<string, string> a, string name) { string v; return a.TryGetValue(name, out v) ? v : null; }
        private static int Int(Dictionary<string, string> a, string name) { int v; return int.TryParse(Arg(a, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
        private static decimal Dec(Dictionary<string, string> a, string name) { decimal v; return decimal.TryParse(Arg(a, name), NumberStyles.Number, CultureInfo.InvariantCulture, out v) ? v : 0m; }

        private static string Fault(string message)
        {
            return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>"
                + SecurityElementEscape(message) + "</faultstring></s:Fault></s:Body></s:Envelope>";
        }

        private static string SecurityElementEscape(string s) { return System.Security.SecurityElement.Escape(s); }

        private static void Write(HttpListenerContext context, int status, string xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch { }
        }
    }
}
