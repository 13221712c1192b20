/*
 * Builds the XML reply a prescriber sends to a pharmacy's change or refill request. Each subclass
 * turns its item's accept code into a response word and calls the shared Generate. Generate reads
 * the request identifiers from the item and looks up the pharmacy, the prescriber and the
 * prescription through the message's object context. Every attribute value goes through one
 * helper, which turns null into an empty string and passes the value through the prescribe
 * service's Scrub. The service is fixed at construction, and the parameterless constructor
 * supplies a new PrescribeService.
 */
using System;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.NCPDPD
{
    /// <summary>
    /// The answer to a pharmacy's request (change or refill) as an XDocument for the integration engine to map into
    /// the outbound message, in the form of the other generators here: a Results root, one element per record, one
    /// attribute per field (each passed through the prescribe service's Scrub).
    /// </summary>
    public abstract class V6R1eRequestResponseNorsaviaXML
    {
        /// <summary>
        /// Set once by the constructor; Attribute uses it for every value the generators write.
        /// </summary>
        private readonly IPrescribeService _prescribeService;

        /// <summary>
        /// Chains to the injecting constructor, so both paths set the service the same way.
        /// </summary>
        protected V6R1eRequestResponseNorsaviaXML() : this(new PrescribeService())
        {
        }

        protected V6R1eRequestResponseNorsaviaXML(IPrescribeService prescribeService)
        {
            _prescribeService = prescribeService;
        }

        /// <summary>The response element with the request it answers, the pharmacy, the prescriber and the prescription sent in reply.</summary>
        protected XDocument Generate(string responseName, string response, Message msg, MessageRxRequestItem item)
        {
            // The three factory lookups below all use this context, so the objects they find
            // belong to the message's context.
            ObjectContext context = msg.Context;
            // item.RequestInfo is dereferenced here and below, so it must not be null.
            // RelatesToMessageID and PrescriberOrderNumber fall back to the item's own values when
            // RequestInfo lacks them. Any value that is still null becomes an empty attribute, not
            // a missing one.
            var element = new XElement(responseName,
                Attribute("MessageID", item.TransmissionInfo.OrderID),
                Attribute("RelatesToMessageID", item.RequestInfo.MessageID ?? item.RelatesToMessageID),
                Attribute("PrescriberOrderNumber", item.RequestInfo.PrescriberOrderNumber ?? item.PrescriberOrderNumber),
                Attribute("RxReferenceNumber", item.RequestInfo.RxReferenceNumber),
                Attribute("Response", response),
                Attribute("Note", item.ResponseComment));
            // Guid.Empty means no deny reason, so the attribute is left out instead of being
            // written as an all-zero value.
            if (item.eRxMessageDenyReasonUid != Guid.Empty)
            {
                element.Add(Attribute("DenyReasonUid", item.eRxMessageDenyReasonUid.ToString()));
            }

            // Each lookup is skipped for Guid.Empty, and FindObject may also return null; in both
            // cases the whole child element is left out.
            ListPharmacy pharmacy = item.PharmacyUid != Guid.Empty ? new ListPharmacyFactory(context).FindObject(item.PharmacyUid) : null;
            if (pharmacy != null)
            {
                // NCPDPID prefers the master pharmacy's ID and falls back to the request's
                // PharmacyID. NPI has no fallback and is empty when there is no master pharmacy.
                element.Add(new XElement("Pharmacy", Attribute("Name", pharmacy.Name),
                    Attribute("NCPDPID", pharmacy.MasterPharmacy?.PharmacyID ?? item.RequestInfo.PharmacyID), Attribute("NPI", pharmacy.MasterPharmacy?.NPI)));
            }
            Provider provider = item.ProviderUid != Guid.Empty ? new ProviderFactory(context).FindObject(item.ProviderUid) : null;
            if (provider != null)
            {
                // The directory entry depends on the provider and on the item's service site. When
                // it is null, NPI and DEANumber are empty and SPI comes from the request's
                // ProviderID.
                ProviderDirectory directory = ProviderDirectory.GetProviderDirectory(provider, item.ServiceSiteUid);
                element.Add(new XElement("Prescriber", Attribute("FirstName", provider.Person?.FirstName), Attribute("LastName", provider.Person?.LastName),
                    Attribute("NPI", directory?.NPI), Attribute("SPI", directory?.SPI ?? item.RequestInfo.ProviderID), Attribute("DEANumber", directory?.DEANumber)));
            }
            RelVisitMedication prescription = item.RelVisitMedicationUid != Guid.Empty ? new RelVisitMedicationFactory(context).FindObject(item.RelVisitMedicationUid) : null;
            // The Medication element is written only when the prescription exists and has a SIG.
            if (prescription?.MedicationSIG != null)
            {
                MedicationSIG sig = prescription.MedicationSIG;
                element.Add(new XElement("Medication", Attribute("DrugDescription", sig.Name), Attribute("Quantity", sig.DetailQuantity),
                    Attribute("RefillQuantity", sig.RefillQuantity.ToString()), Attribute("MEDID", sig.FDB_MEDID.ToString())));
            }
            // The Results root always holds exactly this one element.
            return new XDocument(new XElement("Results", element));
        }

        private XAttribute Attribute(string name, string value)
        {
            // Null is replaced both before and after Scrub, because XAttribute throws
            // ArgumentNullException for a null value.
            return new XAttribute(name, _prescribeService.Scrub(value ?? string.Empty) ?? string.Empty);
        }
    }

    /// <summary>The prescriber's answer to a pharmacy's change request.</summary>
    public class V6R1eChangeRxResponseNorsaviaXMLGenerator : V6R1eRequestResponseNorsaviaXML
    {
        public XDocument GenerateChangeRxRequest(Message msg, MessageChangeRxData.ChangeRxItem changeRxItem)
        {
            string response = changeRxItem.AcceptChangeRequest == (int)MessageChangeRxData.ChangeRxItem.DenyCode.Deny ? "Denied"
                : changeRxItem.AcceptChangeRequest == (int)MessageChangeRxData.ChangeRxItem.DenyCode.GenericAcceptWithChanges ? "Approved" : "ApprovedWithChanges";
            // The item supplies the identifiers and the lookup keys that Generate reads.
            return Generate("RxChangeResponse", response, msg, changeRxItem);
        }
    }

    /// <summary>The prescriber's answer to a pharmacy's refill (renewal) request.</summary>
    public class V6R1eRxRefillResponseNorsaviaXMLGenerator : V6R1eRequestResponseNorsaviaXML
    {
        public XDocument GenerateRxRefillRequest(Message_Rx_Refill_Request msg, MessageRxRefillData.RxRefillItem rxRefillItem)
        {
            // The checks run in order: Accept, then AcceptWithChanges. Any other code counts as a
            // denial, and IsDenyWithNewProviderChange picks which denial word is used.
            string response = rxRefillItem.AcceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.Accept ? "Approved"
                : rxRefillItem.AcceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.AcceptWithChanges ? "ApprovedWithChanges"
                : rxRefillItem.IsDenyWithNewProviderChange ? "DeniedNewPrescriptionToFollow" : "Denied";
            return Generate("RxRenewalResponse", response, msg, rxRefillItem);
        }
    }
}
