/*
 * Converts an NCPDP SCRIPT 2017071 MessageType into an RxMessage. Header fields are copied one to
 * one, and the body element whose local name equals the type argument's name is picked. Only
 * RxHistoryResponse has a body mapping: each child element whose name starts with Medication
 * becomes one medication, read by relative paths. For any other type argument the result carries
 * the header and a null body.
 */
using System.Linq;
using System.Xml;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.V2017071SCRIPT;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP
{
    /// <summary>Maps NCPDP SCRIPT 2017071 messages onto the product's message model.</summary>
    public static class V2017071RxMap
    {
        /// <summary>A SCRIPT message into an RxMessage with the body of type T (RxHistoryResponse: its medications).</summary>
        public static class RxMessageMapFromNCPDP<T> where T : class
        {
            public static RxMessage<T> MapToRxMessage(MessageType message)
            {
                if (message == null)
                {
                    return null;
                }
                var header = message.Header;
                var result = new RxMessage<T>
                {
                    Header = header == null ? null : new RxHeader
                    {
                        MessageID = header.MessageID,
                        RelatesToMessageID = header.RelatesToMessageID,
                        SentTime = header.SentTime,
                        PrescriberOrderNumber = header.PrescriberOrderNumber,
                        RxReferenceNumber = header.RxReferenceNumber
                    }
                };
                // A null Body or Any gives no body. The element is matched by local name only, and
                // the first match wins.
                XmlElement body = message.Body?.Any?.FirstOrDefault(e => e.LocalName == typeof(T).Name);
                // For any other T, the body stays null even if a matching element was found.
                if (body != null && typeof(T) == typeof(RxHistoryResponse))
                {
                    var history = new RxHistoryResponse();
                    // Matching by prefix takes every medication element kind present, and the
                    // element's own name is kept as MedicationType.
                    foreach (XmlElement medication in body.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName.StartsWith("Medication")))
                    {
                        history.RxMedication.Add(Medication(medication));
                    }
                    // The as cast yields the history, because T was checked above to be
                    // RxHistoryResponse.
                    result.Body = history as T;
                }
                return result;
            }

            static RxMedicationWithType Medication(XmlElement medication)
            {
                return new RxMedicationWithType
                {
                    MedicationType = medication.LocalName,
                    DrugDescription = Text(medication, "DrugDescription"),
                    NDC = Text(medication, "DrugCoded/ProductCode/Code"),
                    RxNorm = Text(medication, "DrugCoded/DrugDBCode/Code"),
                    Strength = Text(medication, "DrugCoded/Strength/StrengthValue"),
                    Quantity = Text(medication, "Quantity/Value"),
                    QuantityUnitOfMeasure = Text(medication, "Quantity/QuantityUnitOfMeasure/Code"),
                    DaysSupply = Text(medication, "DaysSupply"),
                    Substitutions = Text(medication, "Substitutions"),
                    Directions = Text(medication, "Sig/SigText"),
                    Note = Text(medication, "Note")
                };
            }

            /// <summary>
            /// A missing node gives null rather than an error. InnerText joins all the text beneath
            /// the node.
            /// </summary>
            static string Text(XmlElement element, string path)
            {
                return element.SelectSingleNode(path)?.InnerText;
            }
        }
    }
}
