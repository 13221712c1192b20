/*
 * Turns message business objects into XML elements through the shared writer, with one private
 * method for each kind: MessageAA, refill requests in a per-medication and a single-medication
 * layout, MessageRx, MessageTC and inbound electronic refill requests. Each method opens its
 * element, writes attributes first, then adds child elements through helpers such as
 * FormatElement, FormatMessagePhone and FormatMessagePharmacy, and closes the element it opened.
 * Because every method leaves the writer at the same depth it found it, the calls can be nested
 * inside a larger document. Status values are derived from nullable database columns checked with
 * IsDBNullValue, and e-prescribe state comes from the shared _prescribeService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using cyviRix.Framework;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using cyviRix.FrameworkBO.Services.NCPDP;

namespace cyviRix.FrameworkBO.Util
    {
    public partial class EnglishTextFormatter : SecuredSyncTask
        {
        /// <summary>
        /// Writes one MessageAA element whose children are the optional phone, approval and
        /// rejection flags, and one entry for each attachment in the linked attachment group.
        /// </summary>
        private void FormatMessageAA(MessageAA messageAA)
            {
            // Reused for every attachment and filled as alternating attribute name and value, so
            // it must be cleared before each element is built.
            List<string> attributes = new List<string>(); 
            writer.WriteStartElement(UnPublishedFields.MessageAA.ToString());
            if (messageAA.Phone != null)
                {
                FormatMessagePhone(messageAA.Phone); 
                }
            // The approved and rejected flags are written only when they are set, so a false flag
            // leaves no child element at all rather than a "False" one.
            if (messageAA.Approved)
                {
                FormatElement(UnPublishedFields.MessageApproved.ToString(), "True"); 
                }
            if (messageAA.Rejected)
                {
                FormatElement(UnPublishedFields.MessageRejected.ToString(), "True"); 
                }
            AttachmentGroup ag = null; 
            // An empty group Uid means no group is linked, so the related object is not touched
            // and ag stays null.
            if (messageAA.RelAttachmentGroupUid != Guid.Empty)
                {
                ag = messageAA.RelAttachmentGroup.AttachmentGroup; 
                }   
            // The related record may still yield a null AttachmentGroup, so this second check is
            // needed before looping.
            if (ag != null)
                {
                foreach (Attachment attachment in ag.AttachmentAttachmentGroup)
                    {
                    attributes.Clear();
                    // Attachments with a null or empty name get the fallback text "Attachment
                    // Item", so every element has some visible text.
                    string accessibleName = (attachment.Name != null && attachment.Name.Length > 0 ? attachment.Name : "Attachment Item");
                    attributes.Add("AttachmentUid"); 
                    attributes.Add(attachment.AttachmentUid.ToString());
                    // The attachment Uid goes out as an attribute next to the display name so each
                    // entry can be traced back to its record.
                    FormatElement(UnPublishedFields.MessageAAAttachment.ToString(), accessibleName, attributes);
                    }
                }
            writer.WriteEndElement(); 
            }


        /// <summary>
        /// Writes one MessageRxRefill element per requested medication, and repeats the parent
        /// message's phone, provider and pharmacy inside each of them.
        /// </summary>
        private void FormatMessageRxRefill(MessageRxRefill messageRxRefill)
            {
            // Refill messages with no per-medication rows are written from the message-level
            // fields in the older single-element layout, and the method returns so nothing is
            // written twice.
            if (messageRxRefill.MessageRxRefillMedicationMessageRxRefill == null || messageRxRefill.MessageRxRefillMedicationMessageRxRefill.Count == 0)
                { FormatMessageRxRefillOldFormat(messageRxRefill); return; }
            foreach (MessageRxRefillMedication msgRefill in messageRxRefill.MessageRxRefillMedicationMessageRxRefill)
                {
                writer.WriteStartElement(UnPublishedFields.MessageRxRefill.ToString()); // 1
                writer.WriteAttributeString("Medication", msgRefill.MedicationRequested);
                // "Unprocessed" covers both a null decision and an acceptance (value 1) that has
                // no linked visit medication yet. For example, AcceptRefillRequest = 1 with
                // RelVisitMedication null gives "Unprocessed", while any value other than 1 gives
                // "Denied" below.
                if (msgRefill.IsDBNullValue("AcceptRefillRequest") || (msgRefill.AcceptRefillRequest == 1 && msgRefill.RelVisitMedication == null))
                    {
                    writer.WriteAttributeString("Request", "Unprocessed");
                    }
                else
                    {
                    if (msgRefill.AcceptRefillRequest == 1)
                        {
                        writer.WriteAttributeString("Request", "Accepted");
                        // RelVisitMedication cannot be null here, because an accepted row without
                        // it was already sent to the "Unprocessed" branch.
                        if (msgRefill.RelVisitMedication.MedicationSIG != null)
                            {
                            // Each SIG detail becomes one "SIG name, SIG string" entry, and the
                            // entries are joined by NewLineSeparatedList into a single attribute
                            // value.
                            ArrayList medicationSigString = new ArrayList();
                            foreach (SIGDetail detail in msgRefill.RelVisitMedication.MedicationSIG.SIGDetailMedicationSIG)
                                {
                                medicationSigString.Add(detail.MedicationSIG.Name + ", " + detail.SIGString);
                                }
                            writer.WriteAttributeString("MedicationName", NewLineSeparatedList(medicationSigString));
                            }
                        }
                    else
                        {
                        writer.WriteAttributeString("Request", "Denied");
                        }
                    // The response comment and the EPrescribe flag are written only once a
                    // decision exists, so unprocessed refills carry neither.
                    if (msgRefill.ResponseComment != null && msgRefill.ResponseComment.Length > 0)
                        {
                        writer.WriteAttributeString("ResponseComment", msgRefill.ResponseComment);
                        }
                    // A denied row may have no visit medication, so the null check must come
                    // before the prescribe service call. Without a visit medication EPrescribe is
                    // always "False".
                    if (msgRefill.RelVisitMedication != null && _prescribeService.EPrescribeStatus(msgRefill.RelVisitMedication, false, true, false, false))
                        {
                        writer.WriteAttributeString("EPrescribe", "True");
                        }
                    else
                        {
                        writer.WriteAttributeString("EPrescribe", "False");
                        }
                    }
                // These child elements come after all attributes, because an XML writer cannot add
                // attributes to an element once child content has begun.
                if (messageRxRefill.Phone != null)
                    {
                    FormatMessagePhone(messageRxRefill.Phone);
                    }

                if (messageRxRefill.Provider != null && messageRxRefill.Provider.Person != null)
                    {
                    FormatElement(UnPublishedFields.Provider.ToString(), messageRxRefill.Provider.Person.FullName);
                    }

                if (messageRxRefill.Pharmacy != null)
                    {
                    FormatMessagePharmacy(messageRxRefill.Pharmacy);
                    }
                writer.WriteEndElement();
                }
            }

        /// <summary>
        /// Writes a single MessageRxRefill element from the fields on the message itself, for
        /// messages that have no per-medication rows.
        /// </summary>
        private void FormatMessageRxRefillOldFormat(MessageRxRefill messageRxRefill)
            {
            writer.WriteStartElement(UnPublishedFields.MessageRxRefill.ToString()); // 1
            writer.WriteAttributeString("Medication", messageRxRefill.Medication);
            // Unlike the per-medication layout, only a null decision counts as "Unprocessed" here.
            // A value of 1 is "Accepted" even when no visit medication is linked.
            if (messageRxRefill.IsDBNullValue("AcceptRefillRequest"))
                {
                writer.WriteAttributeString("Request", "Unprocessed");
                }
            else
                {
                if (messageRxRefill.AcceptRefillRequest == 1)
                    {
                    writer.WriteAttributeString("Request", "Accepted");
                    // MedicationName and MedicationSig are written only when the linked SIG has at
                    // least one detail row. Here the SIG name and the detail strings go into
                    // separate attributes, instead of one combined list.
                    if (messageRxRefill.RelVisitMedication != null && messageRxRefill.RelVisitMedication.MedicationSIG != null)
                        {
                        MedicationSIG sig = messageRxRefill.RelVisitMedication.MedicationSIG; 
                        if (sig != null && sig.SIGDetailMedicationSIG != null && sig.SIGDetailMedicationSIG.Count > 0)
                            {
                            writer.WriteAttributeString("MedicationName", sig.Name);
                            ArrayList medicationSigString = new ArrayList();

                            foreach (SIGDetail detail in sig.SIGDetailMedicationSIG)
                                {
                                medicationSigString.Add(detail.SIGString);
                                }
                            writer.WriteAttributeString("MedicationSig", NewLineSeparatedList(medicationSigString));
                            }
                        }
                    // DAW is written only for accepted refills, and a null DAW column is reported
                    // as "False".
                    if (!messageRxRefill.IsDBNullValue("DAW") && messageRxRefill.DAW)
                        {
                        writer.WriteAttributeString("DAW", "True");
                        }
                    else
                        {
                        writer.WriteAttributeString("DAW", "False");
                        }
                    }
                else
                    {
                    writer.WriteAttributeString("Request", "Denied");
                    }
                }
            // In this layout EPrescribe is written whatever the decision is, including for
            // unprocessed requests.
            if (messageRxRefill.RelVisitMedication != null && _prescribeService.EPrescribeStatus(messageRxRefill.RelVisitMedication, false, true, false, false))
                {
                writer.WriteAttributeString("EPrescribe", "True");
                }
            else
                {
                writer.WriteAttributeString("EPrescribe", "False");
                }
            
            // The response comment becomes a child element here, not an attribute, so it must
            // follow every attribute write above.
            if (messageRxRefill.ResponseComment != null && messageRxRefill.ResponseComment.Length > 0)
                {
                FormatElement(UnPublishedFields.ResponseComment.ToString(), messageRxRefill.ResponseComment);
                }

            if (messageRxRefill.Phone != null)
                {
                FormatMessagePhone(messageRxRefill.Phone); // 2
                }

            if (messageRxRefill.Provider != null && messageRxRefill.Provider.Person != null)
                {
                FormatElement(UnPublishedFields.Provider.ToString(), messageRxRefill.Provider.Person.FullName); // 3 
                }

            if (messageRxRefill.Pharmacy != null)
                {
                FormatMessagePharmacy(messageRxRefill.Pharmacy); // 4
                }
            writer.WriteEndElement();
            }
        /// <summary>
        /// Writes a MessageRx element. When no outbound eRx record is linked, the element is
        /// written empty.
        /// </summary>
        private void FormatMessageRx(MessageRx messageRx)
            {
            writer.WriteStartElement(UnPublishedFields.MessageRx.ToString()); // 1
            if (messageRx.eRxOutbound != null)
                {
                eRxOutbound eOut = messageRx.eRxOutbound;
                // The medication name and SIG appear only when the visit medication has a SIG with
                // at least one detail row. Only the first detail's SIG string is used.
                if (eOut.RelVisitMedication != null && eOut.RelVisitMedication.MedicationSIG != null)
                    {
                    MedicationSIG sig = eOut.RelVisitMedication.MedicationSIG;
                    if (sig.SIGDetailMedicationSIG != null && sig.SIGDetailMedicationSIG.Count > 0)
                        {
                        writer.WriteAttributeString("MedicationName", sig.Name);
                        writer.WriteAttributeString("MedicationSig", ((SIGDetail)sig.SIGDetailMedicationSIG[0]).SIGString);
                        }
                    }
                // Processed and Successful are always written as "True" or "False" whenever an
                // outbound record exists.
                if (eOut.Processed)
                    {
                    writer.WriteAttributeString("Processed", "True");
                    }
                else
                    {
                    writer.WriteAttributeString("Processed", "False");
                    }
                if (eOut.Successful)
                    {
                    writer.WriteAttributeString("Successful", "True");
                    }
                else
                    {
                    writer.WriteAttributeString("Successful", "False");
                    }
                // The provider and pharmacy children come from the outbound record, not from the
                // message itself.
                if (eOut.Provider != null && eOut.Provider.Person != null)
                    {
                    FormatElement(UnPublishedFields.Provider.ToString(), eOut.Provider.Person.FullName);
                    }
                if (eOut.Pharmacy != null)
                    {
                    FormatMessagePharmacy(eOut.Pharmacy);
                    }
                }

            writer.WriteEndElement();
            }

        /// <summary>
        /// Writes a MessageTC element with only an optional phone child.
        /// </summary>
        private void FormatMessageTC(MessageTC messageTC)
            {
            writer.WriteStartElement(UnPublishedFields.MessageTC.ToString()); // 1

            if (messageTC.Phone != null)
                {
                FormatMessagePhone(messageTC.Phone); // 2
                }
            writer.WriteEndElement();
            }

        /// <summary>
        /// Writes an inbound electronic refill request with its decision, any approved or changed
        /// medications, the provider and the requesting pharmacy. All content depends on an inbound
        /// eRx record, so without one the element is written empty.
        /// </summary>
        private void FormatMessageeRxRefillRequest(MessageERxRefillRequest messageeRx)
            {
            writer.WriteStartElement(UnPublishedFields.MessageERxRefillRequest.ToString()); // 1

            if (messageeRx.eRxInbound != null)
                {
                eRxInbound eIn = messageeRx.eRxInbound;
                // These attributes hold the medication and SIG as requested in the inbound record.
                // The approved or changed medication is written separately below.
                writer.WriteAttributeString("MedicationName", eIn.MedicationName);
                writer.WriteAttributeString("MedicationSig", eIn.MedicationSIG);
                if (messageeRx.ResponseComment != null && messageeRx.ResponseComment.Length > 0)
                    {
                    writer.WriteAttributeString("ResponseComment", messageeRx.ResponseComment);
                    }
                // Processed is "True" only when an outbound record exists and is marked processed;
                // a missing outbound record counts as "False".
                if (messageeRx.eRxOutbound != null && messageeRx.eRxOutbound.Processed)
                    {
                    writer.WriteAttributeString("Processed", "True");
                    }
                else
                    {
                    writer.WriteAttributeString("Processed", "False");
                    }

                // AcceptRefillRequest maps as follows: null gives "NotProcessed", 1 gives
                // "Approved", 2 gives "Changed", and any other value gives "Denied".
                if (messageeRx.IsDBNullValue("AcceptRefillRequest"))
                    {
                    writer.WriteAttributeString("AcceptStatus", "NotProcessed");
                    }
                else
                    {
                    bool eRxSent = false;
                    if (messageeRx.AcceptRefillRequest == 1)
                        {
                        writer.WriteAttributeString("AcceptStatus", "Approved");
                        if (messageeRx.RelVisitMedication != null && messageeRx.RelVisitMedication.MedicationSIG != null)
                            {
                            // eRxSent is set only on this accepted path when the visit medication
                            // has a SIG. Otherwise it stays false and ERxTransmission is written
                            // as False.
                            eRxSent = messageeRx.RelVisitMedication.eRxStatusUid == SystemGuid.eRxSentSuccessfulStatusUid;
                            MedicationSIG sig = messageeRx.RelVisitMedication.MedicationSIG;
                            if (sig.SIGDetailMedicationSIG != null && sig.SIGDetailMedicationSIG.Count > 0)
                                {
                                writer.WriteAttributeString("ApprovedMedicationName", sig.Name);
                                // Only the first SIG detail of the approved visit medication is
                                // reported.
                                writer.WriteAttributeString("ApprovedMedicationSig", ((SIGDetail)sig.SIGDetailMedicationSIG[0]).SIGString);
                                }
                            }
                        // DAW and ERxTransmission are written on the approved path only. The
                        // changed path writes ERxTransmission but no DAW, and the denied path
                        // writes neither.
                        if (!messageeRx.IsDBNullValue("DAW") && messageeRx.DAW)
                            {
                            writer.WriteAttributeString("DAW", "True");
                            }
                        else
                            {
                            writer.WriteAttributeString("DAW", "False");
                            }
                        if (eRxSent)
                            {
                            writer.WriteAttributeString("ERxTransmission", "True");
                            }
                        else
                            {
                            writer.WriteAttributeString("ERxTransmission", "False");
                            }
                        }
                    else if (messageeRx.AcceptRefillRequest == 2)
                        {
                        writer.WriteAttributeString("AcceptStatus", "Changed");
                        
                        // The visit needs both a non-empty Uid and a loaded Visit object before
                        // its medications are scanned.
                        if (!messageeRx.VisitUid.Equals(Guid.Empty) && messageeRx.Visit != null)
                            {
                            foreach (RelVisitMedication acceptMed in messageeRx.Visit.RelVisitMedicationVisit)
                                {
                                if (!acceptMed.MedicationSIGUid.Equals(Guid.Empty) && acceptMed.MedicationSIG != null)
                                    {
                                    ListPharmacy pharmacy = acceptMed.MedicationSIG.Pharmacy; 
                                    // A medication counts only if it has a SIG, the prescribe
                                    // service reports it as e-prescribable, and its SIG pharmacy's
                                    // MasterPharmacyUid is non-null and equals the inbound
                                    // record's MasterPharmacyUid.
                                    if (_prescribeService.EPrescribeStatus(acceptMed, false, true, false, false) && pharmacy != null && ! pharmacy.IsDBNullValue("MasterPharmacyUid") && messageeRx.eRxInbound != null && ! messageeRx.eRxInbound.IsDBNullValue("MasterPharmacyUid") && pharmacy.MasterPharmacyUid.Equals(messageeRx.eRxInbound.MasterPharmacyUid))
                                        {
                                        // The OR keeps eRxSent true once any matching medication
                                        // has the successful-sent status. For example, with three
                                        // matches where only the second was sent, the result stays
                                        // true.
                                        eRxSent = eRxSent || acceptMed.eRxStatusUid == SystemGuid.eRxSentSuccessfulStatusUid;
                                        }
                                    }
                                }
                            }
                        // ERxTransmission is settled in a first pass over the medications, so that
                        // it can be written as an attribute before the second pass opens any child
                        // element.
                        if (eRxSent)
                            {
                            writer.WriteAttributeString("ERxTransmission", "True");
                            }
                        else
                            {
                            writer.WriteAttributeString("ERxTransmission", "False");
                            }
                        // Stays true until the ChangedMedications wrapper is opened, so the
                        // wrapper is written only when at least one medication qualifies.
                        bool firstChanged = true;
                        List<string> attributes = new List<string>(); 
                        if (!messageeRx.VisitUid.Equals(Guid.Empty) && messageeRx.Visit != null)
                            {
                            foreach (RelVisitMedication acceptMed in messageeRx.Visit.RelVisitMedicationVisit)
                                {
                                if (!acceptMed.MedicationSIGUid.Equals(Guid.Empty) && acceptMed.MedicationSIG != null)
                                    {
                                    ListPharmacy pharmacy = acceptMed.MedicationSIG.Pharmacy;
                                    // This uses the same filter as the first pass, so the listed
                                    // medications are exactly those that were considered for
                                    // ERxTransmission.
                                    if (_prescribeService.EPrescribeStatus(acceptMed, false, true, false, false) && pharmacy != null && !pharmacy.IsDBNullValue("MasterPharmacyUid") && messageeRx.eRxInbound != null && !messageeRx.eRxInbound.IsDBNullValue("MasterPharmacyUid") && pharmacy.MasterPharmacyUid.Equals(messageeRx.eRxInbound.MasterPharmacyUid))
                                        {
                                        SIGDetail firstSig = null; 
                                        if (acceptMed.MedicationSIG != null && acceptMed.MedicationSIG.SIGDetailMedicationSIG != null && acceptMed.MedicationSIG.SIGDetailMedicationSIG.Count > 0)
                                            {
                                            firstSig = acceptMed.MedicationSIG.SIGDetailMedicationSIG[0];
                                            }
                                        // Matching medications without any SIG detail are skipped,
                                        // and they do not open the wrapper.
                                        if (firstSig != null)
                                            {
                                            if (firstChanged)
                                                {
                                                writer.WriteStartElement(UnPublishedFields.ChangedMedications.ToString());
                                                firstChanged = false; 
                                                }
                                            attributes.Add("MedicationName");
                                            attributes.Add(firstSig.MedicationSIG.Name);
                                            attributes.Add("MedicationSig");
                                            attributes.Add(firstSig.SIGString);
                                            // Each changed medication is an empty-text element
                                            // that carries the SIG name and the first SIG string
                                            // as attributes.
                                            FormatElement(UnPublishedFields.ChangedMedication.ToString(), string.Empty, attributes);
                                            // Clearing after each element stops the name and value
                                            // pairs of one medication from carrying over into the
                                            // next.
                                            attributes.Clear();
                                            }
                                        }
                                    }
                                }
                            }
                        // The wrapper is closed only if it was opened; otherwise this would close
                        // the request element itself too early.
                        if (!firstChanged)
                            {
                            writer.WriteEndElement(); 
                            }
                        }
                    else
                        {
                        writer.WriteAttributeString("AcceptStatus", "Denied");
                        // The denial reason is optional, and when no deny-reason record is linked,
                        // only "Denied" is written.
                        if (messageeRx.eRxMessageDenyReason != null)
                            {
                            writer.WriteAttributeString("DenialReason", messageeRx.eRxMessageDenyReason.Name);
                            }
                        }
                    }
                // The provider is taken from the inbound record, and is written after all
                // attributes because it is a child element.
                if (eIn.Provider != null && eIn.Provider.Person != null)
                    {
                    FormatElement(UnPublishedFields.Provider.ToString(), eIn.Provider.Person.FullName);
                    }
                if (eIn.MasterPharmacy != null)
                    {
                    MasterPharmacy temp = eIn.MasterPharmacy;
                    // The pharmacy is written inline from the inbound record's master pharmacy,
                    // rather than through FormatMessagePharmacy. Its address attributes must come
                    // before the phone children.
                    writer.WriteStartElement(UnPublishedFields.Pharmacy.ToString()); 
                    writer.WriteAttributeString("Name", temp.Name);
                    if (temp.Address != null)
                        {
                        Address address = temp.Address;
                        writer.WriteAttributeString("Address1", address.Address1);
                        // Address2 is left out when it is null or empty, while Address1 and
                        // CityStateZip are always written once an address exists.
                        if (address.Address2 != null && address.Address2.Length > 0)
                            {
                            writer.WriteAttributeString("Address2", address.Address2);
                            }
                        writer.WriteAttributeString("CityStateZip", address.CityStateZipString);
                        }
                    // Each of up to three pharmacy phone numbers becomes its own phone child, in
                    // the order Phone1, Phone2 and Phone3.
                    if (temp.Phone1 != null)
                        {
                        FormatMessagePhone(temp.Phone1);
                        }
                    if (temp.Phone2 != null)
                        {
                        FormatMessagePhone(temp.Phone2);
                        }
                    if (temp.Phone3 != null)
                        {
                        FormatMessagePhone(temp.Phone3);
                        }

                    writer.WriteEndElement();
                    }

                }
            writer.WriteEndElement();
            }

        }
    }
