/*
 * Finds the visit medication that a failed outbound e-prescribing transmission refers to, and
 * checks whether that transmission's stored raw message XML still agrees with the medication's
 * current data. TransmissionErrorRelVisitMedication picks the medication UID by message type. For
 * a new prescription it reads the UID directly; otherwise it goes through the originating change
 * or refill request message and an index kept in the transmission control XML.
 * CanResetTransmissionOutboundXML calls it first, then compares attributes of the MedicationSIG
 * and SIGDetail elements, and for isEPCS messages the ProviderDirectory and Patient elements,
 * against the live objects passed through Scrub. Any exception during that comparison becomes a
 * false result.
 */
using cyviRix.Framework;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeService : IPrescribeService
    {
        /// <summary>
        /// Resolves the medication from the error data and the outbound transmission. The
        /// transmission supplies the data context for factory lookups and, for change and refill
        /// responses, the control XML holding the item index.
        /// </summary>
        public RelVisitMedication TransmissionErrorRelVisitMedication(TransmissionOutbound ob, MessageElectronicTransmissionErrorData messageRx)
        {
            // A null transmission returns null before messageRx is read, because no context is
            // available for the lookups.
            if (ob == null)
                return null;
            // Starts as Guid.Empty, so a message type outside the three branches below leaves it
            // empty and the method returns null.
            Guid? relVisitMedicationUid = Guid.Empty;

            // New prescriptions carry the medication UID on the error data itself, so no message
            // lookup is needed.
            if (SystemGuid.eRxMessageType_new_rx == messageRx.eRxMessageTypeUid)
            {
                relVisitMedicationUid = messageRx.RelVisitMedicationUid;
            }
            else if (SystemGuid.eRxMessageType_rx_change_response == messageRx.eRxMessageTypeUid)
            {
                // An empty MessageUid skips the lookup and leaves the UID empty, which gives a
                // null result.
                if (Guid.Empty != messageRx.MessageUid)
                {
                    Message message = new MessageFactory(ob.Context).FindObject(messageRx.MessageUid);
                    // Only change requests and prior authorization info requests are searched; any
                    // other message class leaves the UID empty.
                    if (message != null && (message is Message_Electronic_Rx_Change_Request || message is Message_Electronic_Prior_Authorization_Info_Request))
                    {
                        // The control XML records which item of the multi-item request this
                        // transmission answered. For example, a ChangeRxIndex element holding 2
                        // selects item 2, and 0 is passed as the fallback when none is read.
                        var changeRxIndex = XUtil.GetElementValue(XElement.Parse(ob.TransmissionControlXML), "ChangeRxIndex", 0);
                        var changeRxItem = GetChangeRxItem(message, changeRxIndex);
                        // The ?. turns a missing item into a null UID instead of an exception; the
                        // check below then treats that null as "no medication".
                        relVisitMedicationUid = changeRxItem?.RelVisitMedicationUid;
                    }
                }
            }
            else if (SystemGuid.eRxWSMessageType_refill_response == messageRx.eRxMessageTypeUid)
            {
                // The refill path mirrors the change path but requires a refill request message
                // and reads RxRefillIndex instead.
                if (Guid.Empty != messageRx.MessageUid)
                {
                    Message message = new MessageFactory(ob.Context).FindObject(messageRx.MessageUid);
                    if (message != null && message is Message_Rx_Refill_Request)
                    {
                        var rxRefillIndex = XUtil.GetElementValue(XElement.Parse(ob.TransmissionControlXML), "RxRefillIndex", 0);
                        var rxRefillItem = GetRxRefillItem(message, rxRefillIndex);
                        relVisitMedicationUid = rxRefillItem?.RelVisitMedicationUid;

                    }
                }
            }
            // Both null, which comes from a missing item, and Guid.Empty mean no medication could
            // be identified.
            if (!relVisitMedicationUid.HasValue || relVisitMedicationUid == Guid.Empty)
                return null;
            return new RelVisitMedicationFactory(ob.Context).FindObject(relVisitMedicationUid);
        }
        /// <summary>
        /// Determines whether [can reset transmission outbound XML] [the specified ob].
        /// </summary>
        /// <param name="ob">The ob.</param>
        /// <param name="messageRx">The message rx.</param>
        private bool CanResetTransmissionOutboundXML(TransmissionOutbound ob, MessageElectronicTransmissionErrorData messageRx)
        {
            // With no resolvable medication there is nothing to compare against, so the method
            // answers true at once.
            var relVisitMedication = TransmissionErrorRelVisitMedication(ob, messageRx);
            if (relVisitMedication == null)
                return true;
            // A medication that is not marked Prescribed gives false before any XML is examined.
            if (!relVisitMedication.Prescribed)
                return false;

            try
            {
                // A null or empty RawMessage gives a null document, which skips the SIG checks.
                // Malformed XML throws and ends in the catch, returning false.
                XDocument relVisitMedicationXML = String.IsNullOrEmpty(ob.RawMessage) ? null : XDocument.Parse(ob.RawMessage);

                if (relVisitMedicationXML != null)
                {
                    // Each lookup re-runs the XPath query. If the element is absent, ?. yields
                    // null, which is not "", so the comparisons in this block still run against
                    // null.
                    if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("MedicationSIGUid", "") != "")
                    {
                        // MedicationSIG is dereferenced without ?., so a medication with no SIG
                        // throws here and the catch turns that into false. Each comparison below
                        // is ordinal string equality against the Scrub result, and the first
                        // mismatch returns false.
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("Name", "") != Scrub(relVisitMedication.MedicationSIG.Name))
                            return false;
                        // Unit of measure is compared by its Code; a null unit passes null into
                        // Scrub.
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("SIGQuantityUnitOfMeasure", "") != Scrub(relVisitMedication.MedicationSIG.SIGQuantityUnitOfMeasure?.Code))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("DispenseAsWritten", "") != Scrub(relVisitMedication.MedicationSIG.DispenseAsWritten))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("RefillQuantity", "") != Scrub(relVisitMedication.MedicationSIG.RefillQuantityNull))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("FDB_MEDID", "") != Scrub(relVisitMedication.MedicationSIG.FDB_MEDID))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("NDC", "") != Scrub(relVisitMedication.MedicationSIG.NDC))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("Strength", "") != Scrub(relVisitMedication.MedicationSIG.Strength))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("StrengthUnits", "") != Scrub(relVisitMedication.MedicationSIG.StrengthUnits))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("ControlledScheduleTag", "") != Scrub(relVisitMedication.MedicationSIG.ControlledScheduleTag))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("PotencyUnitCode", "") != Scrub(relVisitMedication.MedicationSIG.PotencyUnitCode))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("WrittenDate", "") != Scrub(relVisitMedication.MedicationSIG.WrittenDate))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("EarliestFillDate", "") != Scrub(relVisitMedication.MedicationSIG.EarliestFillDate))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//MedicationSIG")?.GetAttributeValue("BrandMedicallyNecessary", "") != Scrub(relVisitMedication.MedicationSIG.BrandMedicallyNecessary))
                            return false;
                    }
                    // //SIGDetail matches the first SIGDetail element in document order, and it is
                    // compared only with FirstSIGDetail. Other details are not checked.
                    if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("SIGDetailUid", "") != "")
                    {
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("Direction", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.DirectionEPrescribe))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("DosageQuantity", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.DosageQuantityTrim))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("DosageUnit", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.DosageUnit))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("Quantity", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.QuantityTrim))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("Frequency", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.Frequency))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("ItemStartDate", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.ItemStartDate))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("IsUserDefinedDrug", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.IsUserDefinedDrug))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("Comment", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.CommentEPrescribe))
                            return false;
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("Duration", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.DurationNull))
                            return false;
                        // The dosage unit is compared by its NCItCode from GetDosageUnit(). A null
                        // detail or unit hands null to Scrub.
                        if (relVisitMedicationXML.XPathSelectElement("//SIGDetail")?.GetAttributeValue("DosageUnitCode", "") != Scrub(relVisitMedication.MedicationSIG.FirstSIGDetail?.GetDosageUnit()?.NCItCode))
                            return false;
                    }
                }
                // A null or false isEPCS ends the check with true, since the SIG comparisons above
                // have already passed.
                if (!messageRx.isEPCS.HasValue || messageRx.isEPCS.Value != true)
                    return true;
                else
                {
                    // isEPCS messages need the raw XML for the provider and patient checks.
                    // Without it the result is false, and this also keeps the null document from
                    // being read below.
                    if (String.IsNullOrEmpty(ob.RawMessage))
                        return false;

                    // A missing ProviderDirectory or Patient element makes these values null,
                    // which then must equal the Scrub result for the match to hold.
                    var DEANumber = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory")?.GetAttributeValue("DEANumber", "");  
                    var SocialSecurity = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory")?.GetAttributeValue("SocialSecurity", "");  
                    var LastName = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory") ?.GetAttributeValue("LastName", "");  
                    var FirstName = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory") ?.GetAttributeValue("FirstName", "");  
                    var Address1 = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory")?.GetAttributeValue("Address1", "");  
                    var Address2 = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory")?.GetAttributeValue("Address2", "");  
                    var City = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory")?.GetAttributeValue("City", "");  
                    var State = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory")?.GetAttributeValue("State", "");  
                    var Zip = relVisitMedicationXML.XPathSelectElement("//ProviderDirectory")?.GetAttributeValue("Zip", "");  
                    var patientLastName = relVisitMedicationXML.XPathSelectElement("//Patient")?.GetAttributeValue("LastName", "");  
                    var patientFirstName = relVisitMedicationXML.XPathSelectElement("//Patient")?.GetAttributeValue("FirstName", "");  
                    var patientAddress1 = relVisitMedicationXML.XPathSelectElement("//Patient")?.GetAttributeValue("Address1", "");  
                    var patientAddress2 = relVisitMedicationXML.XPathSelectElement("//Patient")?.GetAttributeValue("Address2", "");  
                    var patientCity = relVisitMedicationXML.XPathSelectElement("//Patient")?.GetAttributeValue("City", "");  
                    var patientState = relVisitMedicationXML.XPathSelectElement("//Patient")?.GetAttributeValue("State", "");  
                    var patientZip = relVisitMedicationXML.XPathSelectElement("//Patient")?.GetAttributeValue("Zip", "");  

                    // All sixteen provider and patient values must match for true. Visit is
                    // dereferenced without ?., so a medication with no visit throws and ends in
                    // the catch.
                    if (DEANumber == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.DEANumber) &&
                        SocialSecurity == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.SocialSecurity) &&
                        LastName == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.LastName) &&
                        FirstName == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.FirstName) &&
                        Address1 == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.Address?.Address1) &&
                        Address2 == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.Address?.Address2) &&
                        City == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.Address?.City) &&
                        State == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.Address?.State) &&
                        Zip == Scrub(relVisitMedication.MedicationSIG?.ProviderDirectory?.Address?.Zip) &&
                        patientLastName == Scrub(relVisitMedication.Visit.Patient?.Person?.LastName) &&
                        patientFirstName == Scrub(relVisitMedication.Visit.Patient?.Person?.FirstName) &&
                        patientAddress1 == Scrub(relVisitMedication.Visit.Patient?.Person?.Address1?.Address1) &&
                        patientAddress2 == Scrub(relVisitMedication.Visit.Patient?.Person?.Address1?.Address2) &&
                        patientCity == Scrub(relVisitMedication.Visit.Patient?.Person?.Address1?.City) &&
                        patientState == Scrub(relVisitMedication.Visit.Patient?.Person?.Address1?.State) &&
                        patientZip == Scrub(relVisitMedication.Visit.Patient?.Person?.Address1?.Zip))
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                // Any exception, including parse errors and null dereferences in the comparisons,
                // answers false.
                return false;
            }
        }
    }
}
