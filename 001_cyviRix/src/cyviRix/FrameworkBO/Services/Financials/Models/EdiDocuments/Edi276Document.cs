/*
 * Callers set the properties and then call ToEdiString, which reads each value at that moment.
 * Nothing is checked or changed, except that the two interchange IDs are padded for the ISA
 * header. The body segments are built first so the SE count can be taken from them. The ISA/GS
 * header then goes in front of them and the GE/IEA trailer after them.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Financials.Models.EdiDocuments
{
    /// <summary>
    /// A health care claim status request (X12 005010X212 276) for one claim: payer, information receiver,
    /// provider, subscriber and the claim's trace number and service date, written out as X12 text.
    /// </summary>
    public class Edi276Document
    {
        public string PayerName { get; set; }
        public string PayerIdentifier { get; set; }
        public string InformationReceiverName { get; set; }
        public string InformationReceiverIdentifier { get; set; }
        public string ProviderLastName { get; set; }
        public string ProviderIdentifier { get; set; }
        public DateTime SubscriberDob { get; set; }
        public string SubscriberFirstName { get; set; }
        public string SubscriberLastName { get; set; }
        public string SubscriberIdentifier { get; set; }
        /// <summary>The claim's trace number (BHT03 and TRN02); the 277 echoes it back.</summary>
        public string ReferenceIdentification { get; set; }
        public DateTime ClaimServiceDate { get; set; }

        /// <summary>The interchange: ISA/GS envelope, one ST..SE transaction, segments ended by '~', elements by '*', components by ':'.</summary>
        public string ToEdiString()
        {
            // Read once so that every date and time in BHT, ISA and GS agrees, and so that ISA and
            // IEA carry the same control number.
            var now = DateTime.Now;
            // Gives nine digits, as ISA13 needs: for example, 14:05:09.123 gives 140509123.
            var control = now.ToString("HHmmssfff");
            // Values are joined in as they are, so none may contain '*', '~' or ':'. A null value
            // leaves its element empty.
            var body = new List<string>
            {
                "ST*276*0001*005010X212",
                "BHT*0010*13*" + ReferenceIdentification + "*" + now.ToString("yyyyMMdd") + "*" + now.ToString("HHmm"),
                "HL*1**20*1",
                "NM1*PR*2*" + PayerName + "*****PI*" + PayerIdentifier,
                "HL*2*1*21*1",
                "NM1*41*2*" + InformationReceiverName + "*****46*" + InformationReceiverIdentifier,
                "HL*3*2*19*1",
                "NM1*1P*1*" + ProviderLastName + "*****XX*" + ProviderIdentifier,
                "HL*4*3*22*0",
                "DMG*D8*" + SubscriberDob.ToString("yyyyMMdd"),
                "NM1*IL*1*" + SubscriberLastName + "*" + SubscriberFirstName + "****MI*" + SubscriberIdentifier,
                "TRN*1*" + ReferenceIdentification,
                "DTP*472*D8*" + ClaimServiceDate.ToString("yyyyMMdd"),
            };
            // SE counts from ST through SE itself: the 13 body segments plus SE give SE*14*0001.
            // SE must therefore be added after every body segment.
            body.Add("SE*" + (body.Count + 1) + "*0001");

            // ISA cuts or pads both IDs to its fixed 15 characters, while GS repeats them
            // unpadded. '^' is the repetition separator, 'P' marks production, and the final ':'
            // sets the component separator.
            var segments = new List<string>
            {
                "ISA*00*          *00*          *ZZ*" + Pad(InformationReceiverIdentifier, 15) + "*ZZ*" + Pad(PayerIdentifier, 15) + "*"
                    + now.ToString("yyMMdd") + "*" + now.ToString("HHmm") + "*^*00501*" + control + "*0*P*:",
                "GS*HR*" + InformationReceiverIdentifier + "*" + PayerIdentifier + "*" + now.ToString("yyyyMMdd") + "*" + now.ToString("HHmm") + "*1*X*005010X212",
            };
            segments.AddRange(body);
            // One transaction set under group control number 1, which matches the 1 in GS.
            segments.Add("GE*1*1");
            segments.Add("IEA*1*" + control);
            // The trailing '~' ends the last segment as well.
            return string.Join("~", segments) + "~";
        }

        static string Pad(string value, int length)
        {
            value = value ?? string.Empty;
            // Longer values are cut to the length and shorter ones are padded with spaces. For
            // example, "12345" becomes "12345" followed by ten spaces, and null becomes fifteen
            // spaces.
            return value.Length >= length ? value.Substring(0, length) : value.PadRight(length);
        }
    }
}
