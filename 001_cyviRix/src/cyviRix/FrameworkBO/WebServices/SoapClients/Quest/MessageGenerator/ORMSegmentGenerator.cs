using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.WebServices.SoapClients.Quest.MessageGenerator
{
    /// <summary>
    /// Builds the XML segments of one lab order (ORM) for one visit procedure from the partner's field mapping
    /// table: each HL7Segment of the mapping becomes an element with Type="Segment" whose children are its fields
    /// (Type="Element", or Type="Composite Element" holding the components). A mapping's FieldName is a path from
    /// the order's objects (Patient, Person = the guarantor, PersonInsurancePlan and AccountInsurance per IN1,
    /// Visit, VisitSOSP = the visit procedure, ObservationOrder, Provider = the ordering provider, VisitDiagnosis
    /// per DG1), "SetID", or a literal value.
    /// </summary>
    public class ORMSegmentGenerator : SegmentGeneratorBase
    {
        /// <summary>The required fields the last call found empty, one "XPath FieldName" line each.</summary>
        public string missingFields = "";

        /// <summary>The order's position in the message: the set ID of its single segments.</summary>
        public int setID = 1;

        public ORMSegmentGenerator(ObjectContext objectContext)
        {
            this.objectContext = objectContext;
        }

        /// <summary>
        /// The order's segments under the mapping's root element. billCodeUid, the bill code the caller grouped the
        /// order under (Guid.Empty for none), only groups orders into one message: no mapping field reads it.
        /// </summary>
        public string GenerateXMLSegments(Guid personUid, Guid visitProcedureUid, Guid visitUid, string fieldMappingTable, Guid billCodeUid)
        {
            _fieldMapping = new XmlDocument();
            _fieldMapping.LoadXml(fieldMappingTable);

            Visit visit = new VisitFactory(objectContext).FindObject(visitUid);
            VisitProcedure visitProcedure = new VisitProcedureFactory(objectContext).FindObject(visitProcedureUid);
            Patient patient = new PatientFactory(objectContext).FindFirst("PersonUid = {0}", personUid) ?? visit?.Patient;
            ObservationOrder order = visitProcedure?.ObservationOrderVisitProcedure.FirstOrDefault();
            var objects = new Dictionary<string, object>
            {
                { "Patient", patient },
                { "Person", visit?.Account?.AccountResponsibleParty?.Person ?? patient?.Person },
                { "Visit", visit },
                { "VisitSOSP", visitProcedure },
                { "ObservationOrder", order },
                { "Provider", order?.OrderProvider ?? visit?.Provider },
            };

            XmlElement root = _fieldMapping.DocumentElement;
            StringBuilder sb = new StringBuilder(OpenParentNode(root.Name, "Message"));
            foreach (XmlElement segment in root.SelectNodes("HL7Segment"))
            {
                XmlNodeList fields = segment.SelectNodes("HL7FieldMapping");
                if (fields.Count == 0)
                {
                    continue;
                }
                string type = segment.GetAttribute("type");
                bool multiple = string.Equals(segment.GetAttribute("multiple"), "True", StringComparison.OrdinalIgnoreCase);
                List<Dictionary<string, object>> repeats = multiple ? Repeats(type, objects, visit, visitProcedure) : new List<Dictionary<string, object>> { objects };
                // A repeating segment with nothing to repeat is still sent once, blank, where the mapping asks so.
                if (repeats.Count == 0 && string.Equals(segment.GetAttribute("sendblank"), "True", StringComparison.OrdinalIgnoreCase))
                {
                    repeats.Add(objects);
                }
                for (int i = 0; i < repeats.Count; i++)
                {
                    sb.Append(OpenParentNode(type, "Segment"));
                    foreach (XmlElement field in fields)
                    {
                        sb.Append(FieldNode(field, repeats[i], multiple ? i + 1 : setID));
                    }
                    sb.Append(CloseParentNode(type));
                }
            }
            sb.Append(CloseParentNode(root.Name));
            return sb.ToString();
        }

        /// <summary>One set of objects per repetition: IN1 per insurance of the visit's account period in order, DG1 per diagnosis of the procedure (else of the visit).</summary>
        private List<Dictionary<string, object>> Repeats(string type, Dictionary<string, object> objects, Visit visit, VisitProcedure visitProcedure)
        {
            IEnumerable<KeyValuePair<string, object>[]> items = Enumerable.Empty<KeyValuePair<string, object>[]>();
            if (type == "IN1" && visit?.Account != null)
            {
                AccountPeriod period = visit.Account.GetAccountPeriod(visit.VisitDate);
                items = (period?.AccountInsuranceAccountPeriod ?? Enumerable.Empty<AccountInsurance>())
                    .OrderBy(ai => ai.DisplayOrder)
                    .Select(ai => new[] { Pair("AccountInsurance", ai), Pair("PersonInsurancePlan", ai.PersonInsurancePlan) });
            }
            else if (type == "DG1" && visit != null)
            {
                List<VisitDiagnosis> diagnoses = visitProcedure == null ? new List<VisitDiagnosis>()
                    : visitProcedure.VisitProcedureDiagnosisVisitProcedure.Select(d => d.VisitDiagnosis).Where(d => d != null).ToList();
                if (diagnoses.Count == 0)
                {
                    diagnoses = visit.VisitDiagnosisVisit.Where(d => !d.IsDelete).ToList();
                }
                items = diagnoses.Select(d => new[] { Pair("VisitDiagnosis", d) });
            }
            return items.Select(pairs =>
            {
                var repeat = new Dictionary<string, object>(objects);
                foreach (var pair in pairs)
                {
                    repeat[pair.Key] = pair.Value;
                }
                return repeat;
            }).ToList();
        }

        private static KeyValuePair<string, object> Pair(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        private string FieldNode(XmlElement field, Dictionary<string, object> objects, int segmentSetID)
        {
            string name = field.GetAttribute("XPath").TrimStart('/');
            XmlNodeList components = field.SelectNodes("HL7FieldMapping");
            if (components.Count == 0)
            {
                return CreateNode(name, "Element", "string", FieldValue(field, objects, segmentSetID));
            }
            StringBuilder sb = new StringBuilder(OpenParentNode(name, "Composite Element"));
            foreach (XmlElement component in components)
            {
                sb.Append(CreateNode(component.GetAttribute("XPath").TrimStart('/'), "Element", "string", FieldValue(component, objects, segmentSetID)));
            }
            sb.Append(CloseParentNode(name));
            return sb.ToString();
        }

        /// <summary>The field's value as its mapping's Type, List and MaxLength shape it; an empty required field is added to missingFields.</summary>
        private string FieldValue(XmlElement field, Dictionary<string, object> objects, int segmentSetID)
        {
            string fieldName = field.GetAttribute("FieldName").Trim();
            string type = field.GetAttribute("Type");
            object raw = fieldName == "SetID" ? segmentSetID : Resolve(fieldName, objects);
            string value;
            switch (type)
            {
                case "Date":
                    value = AsDate(raw, STANDARD_DATE_ONLY_FORMAT);
                    break;
                case "CollectionDateTime":
                    value = AsDate(raw, "yyyyMMddHHmm");
                    break;
                case "Phone":
                case "SSN":
                    value = new string(Convert.ToString(raw, CultureInfo.InvariantCulture).Where(char.IsDigit).ToArray());
                    break;
                case "Select":
                    value = Select(Convert.ToString(raw, CultureInfo.InvariantCulture), field.GetAttribute("List"));
                    break;
                case "Billing":
                    // Third party when the order has an insurance to bill, else the patient.
                    value = string.IsNullOrEmpty(Convert.ToString(raw, CultureInfo.InvariantCulture)) ? "P" : "T";
                    break;
                default:
                    value = raw is DateTime || raw is NeoDate ? AsDate(raw, STANDARD_DATE_FORMAT) : Convert.ToString(raw, CultureInfo.InvariantCulture) ?? "";
                    break;
            }
            int maxLength;
            if (int.TryParse(field.GetAttribute("MaxLength"), out maxLength) && value.Length > maxLength)
            {
                value = value.Substring(0, maxLength);
            }
            if (value.Length == 0 && string.Equals(field.GetAttribute("Required"), "True", StringComparison.OrdinalIgnoreCase))
            {
                missingFields += field.GetAttribute("XPath").TrimStart('/') + " " + fieldName + Environment.NewLine;
            }
            return value;
        }

        /// <summary>The value at a dotted path from one of the order's objects; a name without a dot that names none is the value itself.</summary>
        private static object Resolve(string fieldName, Dictionary<string, object> objects)
        {
            if (fieldName.Length == 0)
            {
                return null;
            }
            string[] parts = fieldName.Split('.');
            object value;
            if (!objects.TryGetValue(parts[0], out value))
            {
                return parts.Length == 1 ? fieldName : null;
            }
            for (int i = 1; i < parts.Length && value != null; i++)
            {
                var property = value.GetType().GetProperty(parts[i]);
                value = property != null ? property.GetValue(value, null)
                    : value is EntityObject entity && entity.EntityMap.HasColumn(parts[i]) ? entity.GetProperty(parts[i]) : null;
            }
            return value is IEntityObject ? null : value;
        }

        private static string AsDate(object raw, string format)
        {
            NeoDate neoDate = raw as NeoDate;
            if (neoDate != null)
            {
                return neoDate.HasValue ? neoDate.Value.ToString(format, CultureInfo.InvariantCulture) : "";
            }
            return raw is DateTime && (DateTime)raw != DateTime.MinValue ? ((DateTime)raw).ToString(format, CultureInfo.InvariantCulture) : "";
        }

        /// <summary>Maps a value through a list such as "Male-M,Female-F,ELSE-U"; ELSE takes what no entry names.</summary>
        private static string Select(string value, string list)
        {
            string otherwise = value ?? "";
            foreach (string entry in list.Split(','))
            {
                int dash = entry.LastIndexOf('-');
                if (dash < 0)
                {
                    continue;
                }
                string key = entry.Substring(0, dash);
                if (string.Equals(key, value ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Substring(dash + 1);
                }
                if (key == "ELSE")
                {
                    otherwise = entry.Substring(dash + 1);
                }
            }
            return otherwise;
        }
    }
}
