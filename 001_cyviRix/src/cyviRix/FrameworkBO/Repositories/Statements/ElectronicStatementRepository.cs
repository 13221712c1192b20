/*
 * Answers whether electronic statements are turned on and builds HL7 messages for statement
 * batches. Every check runs one query for active HL7 partners among three fixed system partner
 * keys, and the first partner returned counts as the active one. GenerateEStatementHL7Message
 * creates a message with status AddedToSendQueue, takes its partner message key either from the
 * caller or from that active partner, and fills its raw text from the statement batch. The static
 * mapper turns each of the three partner keys into its message key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Statements
{
    public class ElectronicStatementRepository : IElectronicStatementRepository
    {
        public bool IsElectronicStatementsEnabled(ObjectContext objectContext)
        {
            HL7Partner partner = GetElectronicStatementsHl7PartnerIfActive(objectContext);
            return partner != null;
        }
        
        public string GetActiveElectronicStatementPartnerName(ObjectContext objectContext)
        {
            HL7Partner partner = GetElectronicStatementsHl7PartnerIfActive(objectContext);

            // Gives an empty string rather than null when no partner is active, so callers always
            // receive a usable string.
            return partner != null ? partner.Name : string.Empty;
        }

        public HL7Partner GetElectronicStatementsHl7PartnerIfActive(ObjectContext objectContext)
        {
            IEntityObjectList<HL7Partner> partners = GetElectronicStatementPartners(objectContext);
            // When several partners are active the first one in query order wins, and the query
            // sets no sort order.
            return partners.Any() ? partners.FirstOrDefault() : null;
        }

        /// <summary>
        /// Gives the same answer as IsElectronicStatementsEnabled without picking a partner.
        /// </summary>
        public bool IsEStatementsSendingEnabled(ObjectContext objectContext)
        {
            IEntityObjectList<HL7Partner> partners = GetElectronicStatementPartners(objectContext);
            return partners.Any();
        }

        /// <summary>
        /// XmlMessage carries only the batch key as an attribute, while RawMessage holds the
        /// statement XML built from the chosen detail rows. A non-empty partnerHl7PartnerMessageUid
        /// is used as given; otherwise the key is derived from the active partner.
        /// </summary>
        public void GenerateEStatementHL7Message(ObjectContext objectContext, Guid statementBatchUid, List<Guid> statementBatchDetailUids,
                                                 Guid partnerHl7PartnerMessageUid)
        {
            // A batch key that matches nothing gives null here, and the RawMessage line then
            // throws after the message object has already been created.
            StatementBatch statementBatch = FindStatementBatch(objectContext, statementBatchUid);
            var factory = new HL7MessageFactory(objectContext);
            HL7Message message = factory.CreateObject();
            message.HL7PartnerMessageUid = GetHl7PartnerMessageUid(objectContext, partnerHl7PartnerMessageUid);
            // Example: a batch key k produces <root StatementBatchUid="k" />, with the Guid in its
            // default hyphenated form.
            message.XmlMessage = $"<root StatementBatchUid=\"{statementBatchUid}\" />";
            message.Status = HL7MessageStatus.AddedToSendQueue;
            message.RawMessage = statementBatch.GenerateStatementXMLDoc(objectContext, statementBatchDetailUids);
        }

        public HL7Partner GetHl7Partner(ObjectContext objectContext, Guid hl7PartnerUid)
        {
            var factory = new HL7PartnerFactory(objectContext);
            return factory.FindObject(hl7PartnerUid);
        }

        private Guid GetHl7PartnerMessageUid(ObjectContext objectContext, Guid partnerHl7PartnerMessageUid)
        {
            if (partnerHl7PartnerMessageUid != Guid.Empty)
            {
                return partnerHl7PartnerMessageUid;
            }
            
            HL7Partner partner = GetElectronicStatementsHl7PartnerIfActive(objectContext);
            Guid partnerUid = partner != null ? partner.HL7PartnerUid : Guid.Empty;
            // With no active partner, the empty key falls through to the mapper's final return, so
            // EmedixElectronicStatementsHL7PartnerMessageUid is used.
            return GetHl7PartnerMessageUidFromPartnerUid(partnerUid);
        }

        /// <summary>
        /// Checks the three known partner keys in turn, and any other key, including an empty one,
        /// falls back to EmedixElectronicStatementsHL7PartnerMessageUid. Example:
        /// ETacticsHL7PartnerUid maps to ETacticsCreateHL7PartnerMessageUid.
        /// </summary>
        public static Guid GetHl7PartnerMessageUidFromPartnerUid(Guid electronicStatementPartnerUid)
        {
            if (electronicStatementPartnerUid == SystemGuid.EmedixElectronicStatementsHL7PartnerUid)
            {
                return SystemGuid.EmedixElectronicStatementsHL7PartnerMessageUid;
            }
                
            if (electronicStatementPartnerUid == SystemGuid.ETacticsHL7PartnerUid)
            {
                return SystemGuid.ETacticsCreateHL7PartnerMessageUid;
            }
                
            if (electronicStatementPartnerUid == SystemGuid.PracticeInsightElectronicStatementsHL7PartnerUid)
            {
                return SystemGuid.PracticeInsightElectronicStatementsHL7PartnerMessageUid;
            }

            return SystemGuid.EmedixElectronicStatementsHL7PartnerMessageUid;
        }

        private StatementBatch FindStatementBatch(ObjectContext objectContext, Guid statementBatchUid)
        {
            var factory = new StatementBatchFactory(objectContext);
            return factory.FindObject(statementBatchUid);
        }

        private IEntityObjectList<HL7Partner> GetElectronicStatementPartners(ObjectContext objectContext)
        {
            var fetchSpecification = new FetchSpecification(typeof(HL7Partner));
            // A partner counts only when Inactive is false and its key is one of the three fixed
            // system keys, so other HL7 partners never enable statements.
            fetchSpecification.Qualifier = Qualifier.Format("Inactive={0} AND (HL7PartnerUid={1} OR HL7PartnerUid={2} OR HL7PartnerUid={3})", false,
                                                            SystemGuid.ETacticsHL7PartnerUid,
                                                            SystemGuid.PracticeInsightElectronicStatementsHL7PartnerUid,
                                                            SystemGuid.EmedixElectronicStatementsHL7PartnerUid);

            // Casts the untyped result to the typed list, which throws InvalidCastException if
            // GetObjects returns a different runtime type.
            return (IEntityObjectList<HL7Partner>)objectContext.GetObjects(fetchSpecification, false);
        }
    }
}
