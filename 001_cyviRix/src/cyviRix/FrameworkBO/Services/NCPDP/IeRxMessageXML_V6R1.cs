/*
 * Declares a disposable processor for NCPDP SCRIPT message XML. LoadXML and ProcessMessage take
 * the database context, the outbound and inbound entities, the raw XML, an init flag and a logger.
 * Read-only properties expose header fields such as message type, sender, receiver and message
 * IDs. The per-type ProcessInboundMessage methods take no arguments, so they can only work from
 * what the instance already holds, which means loading must come first.
 */
using System;
using log4net;
using cyviRix.Framework.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public interface IeRxMessageXML_V6R1 : IDisposable
    {
        void ProcessMessage(IDBContext dbContext, IEntityObject outbound, string messageXML, ILog logger, IEntityObject inbound, bool InitMessage);
        void ProcessInboundMessage_CancelRxResponse();
        void ProcessInboundMessage_RefillRequest();
        void ProcessInboundMessage_RxChangeRequest();
        void ProcessInboundMessage_RxFill();
        void ProcessInboundMessage_Error();
        void ProcessInboundMessage_Status();
        void ProcessInboundMessage_Verify();
        IEntityObject LocateeRxOutbound(ObjectContext objectContext, string tableName);
        bool LoadXML(IDBContext dbContext, IEntityObject outbound, IEntityObject inbound, string messageXML, bool InitMessage, ILog logger);

        IDBContext Context { get; }
        ILog Logger { get; }

        string NCPDP_Version { get; }
        string MessageType { get; }
        string SenderID { get; }
        string SenderIDQualifier { get; }
        string ReceiverID { get; }
        string ReceiverIDQualifier { get; }
        string MessageID { get; }
        string RelatesToMessageID { get; }
        string PrescriberOrderNumber { get; }
        string RxReferenceNumber { get; }
        string SentDateTime { get; }
        string MessageRequestCode { get; }
        string MessageRequestSubCode { get; }
    }

    /// <summary>
    /// Kinds of prescribing message; CalculateSigText takes one of these. With no explicit values,
    /// NewRx is 0 and each member counts up by one, so EPA is 5.
    /// </summary>
    public enum ePrescribeType
    {
        NewRx,
        RefillRx,
        CancelRx,
        ChangeRx,
        FillRx,
        EPA
    }
}
