/*
 * Builds responses to pharmacy refill requests for electronic prescribing. The first
 * GenerateResponseMessage checks the request and creates an eRxOutbound record linked to it. It
 * fills in visit, medication, clearinghouse, pharmacy, provider and message type, then calls
 * GenerateRefillResponseMessageXML, which writes an <eRx> document describing the reply and stores
 * it on that outbound record. The other GenerateResponseMessage overload instead creates an
 * internal refill message assigned to a user. Nested types add a delegate security service that
 * allows any non-null provider, a VisitRxService subclass that uses it, and an enum of
 * prescription kinds.
 */
using System;
using System.Linq;
using System.Xml;
using ApplicationServer.Interfaces;

using System.Security.Cryptography.X509Certificates;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;
using Neo.Core;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        //************************RESPONSE RELATED**********************
        public static void GenerateResponseMessage(MessageERxRefillRequest msg, Guid authorizingPrescriberAgentUid)
        {
            // A request that already has an outbound record is left alone, so repeated calls
            // create nothing more.
            if (msg.eRxOutboundUid != Guid.Empty) //already generated
                return;

            // An acceptance goes ahead only while the medication sits in the refill-accept queue
            // status. Otherwise the method returns quietly without creating an outbound record.
            if (msg.AcceptRefillRequest == AcceptRx) //accept, check to ensure RxStatus is proper
            {
                if (msg.RelVisitMedication.eRxStatusUid != SystemGuid.eRxQueueForRxRefillAcceptUid)
                    return;
            }

            //handle controlled drug validations here
            if ((msg.AcceptRefillRequest == AcceptRx) && (msg.RelVisitMedication.MedicationSIGUid != Guid.Empty) && (msg.RelVisitMedication.MedicationSIG.IsControlledDrug))
            {
                //require a signature on the prescription
                if (!msg.RelVisitMedication.HasSignature)
                {
                    // This check runs before any outbound record is created, so a controlled drug
                    // without a signature leaves the request unchanged.
                    throw new Exception("Controlled Drug requires signature");
                }
            }

            //Generated eRxOutbound message
            eRxOutboundFactory eRxOutboundFactory = new eRxOutboundFactory(msg.Context);
            eRxOutbound eRxOutbound = eRxOutboundFactory.CreateObject();
            // The link is set at once, because the later steps, including the XML builder, read
            // msg.eRxOutbound and msg.eRxOutboundUid.
            msg.eRxOutboundUid = eRxOutbound.eRxOutboundUid;

            if (msg.AcceptRefillRequest == AcceptRx)  //accept/deny/change.  Handle rel visit medication
            {
                msg.RelVisitMedication.FulfillmentMethod = cyviRix.Prm.BusinessObject.RelVisitMedicationBase.FulfillmentMethods.NewPrescription;     //0-nothing, 1=new prescription, 2=refill request
                // Fulfillment is stamped with local server time.
                msg.RelVisitMedication.FulfillmentDateTime = DateTime.Now;

                eRxOutbound.VisitUid = msg.VisitUid;

                // The outbound record takes over the request's medication, which is then flagged
                // as ready and prescribed.
                eRxOutbound.RelVisitMedication = msg.RelVisitMedication;
                eRxOutbound.RelVisitMedication.ReadyToPrescribe = true;
                eRxOutbound.RelVisitMedication.Prescribed = true;

                //digital signature values
                eRxOutbound.DigitalSignatureSignatureValue = msg.RelVisitMedication.DigitalSignatureSignatureValue;
                // All three signature parts are copied as stored on the medication. They are not
                // recomputed here.
                eRxOutbound.DigitalSignatureDigestValue = msg.RelVisitMedication.DigitalSignatureDigestValue;
                eRxOutbound.DigitalSignatureX509Data = msg.RelVisitMedication.DigitalSignatureX509Data;

            }
            else if (msg.AcceptRefillRequest == AcceptWithChanges)
            {
                // A change response carries only the visit and leaves the medication untouched. A
                // response that matches neither branch, such as a denial, gets no visit.
                eRxOutbound.VisitUid = msg.VisitUid;
            }

            if (msg.eRxInboundUid != Guid.Empty)
            {
                // The clearinghouse comes from the inbound message when there is one, otherwise
                // from the master pharmacy. When neither uid is set, it stays unset.
                eRxOutbound.PharmacyClearinghouseUid = msg.eRxInbound.PharmacyClearinghouseUid;
            }
            else if (msg.MasterPharmacyUid != Guid.Empty)
            {
                eRxOutbound.PharmacyClearinghouseUid = msg.MasterPharmacy.PharmacyClearinghouseUid;
            }

            if (msg.MasterPharmacy.ListPharmacyMasterPharmacy.Count == 0)
            {
                // A master pharmacy with no pharmacy entries gets one created, so index 0 exists
                // on the next line.
                msg.MasterPharmacy.CreateListPharmacy(msg.Context);
            }
            eRxOutbound.PharmacyUid = msg.MasterPharmacy.ListPharmacyMasterPharmacy[0].PharmacyUid;
            eRxOutbound.ProviderUid = msg.RespondingProviderUid;

            ListeRxMessageTypeFactory eRxMessageTypeFactory = new ListeRxMessageTypeFactory(msg.Context);
            // The outbound message type is looked up by the tag "refill_response".
            ListeRxMessageType eRxMessageType = eRxMessageTypeFactory.FindFirst("Tag = {0}", "refill_response");
            eRxOutbound.eRxMessageTypeUid = eRxMessageType.eRxMessageTypeUid;


            // The XML is built last because it reads the provider, pharmacy and uid set above.
            GenerateRefillResponseMessageXML(msg, authorizingPrescriberAgentUid);
        }

        private static void GenerateRefillResponseMessageXML(MessageERxRefillRequest msg, Guid authorizingPrescriberAgentUid)
        {
            XmlDocument xmlDox = new XmlDocument();
            // Every response shares the same <eRx/> root, and the reply details are added as
            // attributes and child nodes.
            xmlDox.LoadXml("<eRx/>");

            string reply_status = "accept";
            switch (msg.AcceptRefillRequest)
            {
                case 0: //deny
                    reply_status = "reject";
                    // The reject path takes its deny code from the deny reason's VendorID,
                    // trimmed, and copies the request's patient element into this document.
                    xmlDox.DocumentElement.SetAttribute("denyType", msg.eRxMessageDenyReason.VendorID.Trim());   //covered by (v.id), deceased (na)
                    xmlDox.DocumentElement.AppendChild(xmlDox.ImportNode(msg.PatientElement, true));               //demographics now required for rejected responses.
                    break;
                case 1: //accept
                    xmlDox.DocumentElement.AppendChild(msg.Message.Person.PatientPerson.CreatePatientERxNode(xmlDox));
                    if (!msg.IsDBNullValue("DAW") && msg.DAW)
                        xmlDox.DocumentElement.SetAttribute("DAW", "1");
                    // If the pharmacy asked for 3 refills and the prescriber set 5, the reply
                    // becomes acceptWithChange. If the requested count was 0, or equals the new
                    // count, it stays accept.
                    if (msg.RefillQuantityFromXML != msg.RefillQuantity && msg.RefillQuantityFromXML != 0)
                    {
                        reply_status = "acceptWithChange";
                    }
                    // Every accept writes the refill count, changed or not.
                    xmlDox.DocumentElement.SetAttribute("newRefillQuantity", msg.RefillQuantity.ToString());   //indicate the new refill #
                    break;
                case 2:  //change
                    reply_status = "change";
                    xmlDox.DocumentElement.AppendChild(msg.Message.Person.PatientPerson.CreatePatientERxNode(xmlDox));
                    break;
            }
            // A value outside 0 to 2 falls through with "accept" and no patient node.
            xmlDox.DocumentElement.SetAttribute("response", reply_status);
            xmlDox.DocumentElement.SetAttribute("comment", msg.ResponseComment);
            xmlDox.DocumentElement.SetAttribute("uid", msg.eRxOutboundUid.ToString());

            string dialogReferenceRx = msg.DialogReferenceFromXML;
            // The order number is the outbound uid in "N" format, which is 32 hex digits without
            // hyphens. The uid attribute instead uses the hyphenated default format.
            msg.eRxOutbound.OrderNumber = msg.eRxOutbound.eRxOutboundUid.ToString("N");
            msg.eRxOutbound.OrderDateTime = msg.eRxOutbound.LastModifiedDate;

            // dlgRef ends up equal to the outbound uid string just written as uid.
            dialogReferenceRx = xmlDox.DocumentElement.GetAttribute("uid");
            xmlDox.DocumentElement.SetAttribute("dlgRef", dialogReferenceRx);

            //add the authorizing prescriber
            if (!authorizingPrescriberAgentUid.Equals(System.Guid.Empty) && (!authorizingPrescriberAgentUid.Equals(msg.eRxOutbound.ProviderUid)))
            {
                Person authorizingPrescriber = (Person)msg.Context.GetObjectFromTable("Person", authorizingPrescriberAgentUid);
                if (authorizingPrescriber != null)
                {
                    XmlElement agent = xmlDox.CreateElement("agent");

                    agent.SetAttribute("uid", authorizingPrescriberAgentUid.ToString());
                    agent.SetAttribute("lastName", authorizingPrescriber.LastName);
                    agent.SetAttribute("firstName", authorizingPrescriber.FirstName);
                    agent.SetAttribute("middleName", authorizingPrescriber.MiddleName);

                    xmlDox.DocumentElement.AppendChild(agent);
                }
            }


            // With no visit, the service site stays null and is passed as null to the provider and
            // supervisor nodes.
            ListServiceSite serviceSite = null;

            if (msg.Visit != null)
            {
                serviceSite = msg.Visit.ServiceSite;
            }

            xmlDox.DocumentElement.AppendChild(msg.eRxOutbound.Provider.CreateProviderERxNode(xmlDox, serviceSite));

            XmlNode supervisorNode = null;

            // The visit's explicit supervising provider is tried first. If that yields nothing,
            // the provider's own supervisor is used, and no supervisor node is added when both are
            // null.
            if (msg.Visit != null && !msg.Visit.IsDBNullValue("SupervisingProviderUid"))
            {
                supervisorNode = msg.eRxOutbound.Provider.CreateSupervisorERxNode(xmlDox, msg.Visit.SupervisingProviderUid, serviceSite);
            }

            if (supervisorNode == null)
            {
                supervisorNode = msg.eRxOutbound.Provider.CreateSupervisorERxNode(xmlDox, serviceSite);
            }

            if (supervisorNode != null)
            {
                xmlDox.DocumentElement.AppendChild(supervisorNode);
            }

            // The pharmacy node comes from the outbound pharmacy's master pharmacy, which is not
            // necessarily msg.MasterPharmacy.
            xmlDox.DocumentElement.AppendChild(msg.eRxOutbound.Pharmacy.MasterPharmacy.CreatePharmacyERxNode(xmlDox));

            // The finished document is stored as a string, and nothing here sends it.
            msg.eRxOutbound.MessageXML = xmlDox.OuterXml;
        }

        //use if response message is to be added as a new message
        public static void GenerateResponseMessage(MessageERxRefillRequest msg, Guid CreateByUid, Guid AssignToPersonUid, string sMessage)
        {
            // Creates a new internal refill message as a child of the request's message. It
            // carries the patient, urgency and creator, and is assigned to one user through a
            // MessageUser row.
            MessageFactory msgFactory = new MessageFactory(msg.Context);
            Message newMessage = msgFactory.CreateObject();

            newMessage.MessageTypeUid = SystemGuid.RxRefillMessageType;

            //supply back a refill messasge - separate object
            MessageRxRefillFactory newMessageRxRefill = new MessageRxRefillFactory(newMessage.Context);
            // The refill detail record is created with the new message's uid. The
            // MessageRxRefillMessage assignments below fill it in.
            newMessageRxRefill.CreateObject(newMessage.MessageUid);

            //UrgencyUid
            newMessage.MessageUrgencyUid = msg.Message.MessageUrgencyUid;

            //Parent msg
            newMessage.ParentMessageUid = msg.MessageUid;

            //Copy some properties
            newMessage.PersonUid = msg.Message.PersonUid;       //the patient this message is attached to
            // The creator comes from the caller, not from the request.
            newMessage.CreatedByUid = CreateByUid;

            //MessageRxRefill properties

            //prescriber comes from the order that the request responding to.
            if (msg.eRxOutboundUid != Guid.Empty)
                newMessage.MessageRxRefillMessage.ProviderUid = msg.eRxOutbound.ProviderUid;
            else if (msg.RespondingProviderUid != Guid.Empty)
                newMessage.MessageRxRefillMessage.ProviderUid = msg.RespondingProviderUid;

            // The provider takes the outbound record's provider first, then the responding
            // provider, and otherwise stays unset. The pharmacy is set only when an outbound
            // record with a pharmacy exists.
            if (msg.eRxOutboundUid != System.Guid.Empty && msg.eRxOutbound.PharmacyUid != Guid.Empty)
            {
                newMessage.MessageRxRefillMessage.PharmacyUid = msg.eRxOutbound.PharmacyUid;
            }

            newMessage.MessageRxRefillMessage.Body = sMessage;

            if (msg.Visit != null)
                newMessage.MessageRxRefillMessage.VisitUid = msg.VisitUid;

            // The subtype marks this message as an Rx response rather than a new request.
            newMessage.MessageSubTypeUid = SystemGuid.MessageRxResponseSubType;

            MessageUserFactory msgUserFactory = new MessageUserFactory(newMessage.Context);
            MessageUser newMessageUser = msgUserFactory.CreateObject();
            newMessageUser.MessageUid = newMessage.MessageUid;
            // Exactly one user row is created, so the message reaches only AssignToPersonUid.
            newMessageUser.UserUid = AssignToPersonUid;
        }

        public partial class ChangeRxDelegateSecurityService : cyviRix.FrameworkBO.Interfaces.IDelegateSecurityService
        {
            /// <summary>
            /// Both checks pass for any non-null provider, with no further role test.
            /// </summary>
            public Boolean CanCreatePrescriptionAsEmrProvider(Provider provider)
            {
                return provider != null;
            }

            public Boolean CanCreateOrderAsEmrProvider(Provider provider)
            {
                return provider != null;
            }
        }
        /// <summary>
        /// The only change from VisitRxService is that it supplies the permissive delegate security
        /// service to the base constructor.
        /// </summary>
        public class ChangeRxVisitRxService : cyviRix.FrameworkBO.Rx.VisitRxService
        {
            public ChangeRxVisitRxService()
                : base(new ChangeRxDelegateSecurityService())
            {

            }

        }

        /// <summary>
        /// Explicit values fix the stored integers: 0 new, 1 refill, 2 cancel, 3 change, 4 fill.
        /// </summary>
        public enum ePrescribeType
        {
            NewRx = 0,
            RefillRx = 1,
            CancelRx = 2,
            ChangeRx = 3,
            FillRx = 4

        }
    }
}
