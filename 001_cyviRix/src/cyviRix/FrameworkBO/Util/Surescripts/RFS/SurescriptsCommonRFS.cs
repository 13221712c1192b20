/*
 * Supports Surescripts benefit (RFS) handling with shared lookup tables, a hub round trip that
 * sends a benefit request and reads back the SCRIPT message, schema validation, and change
 * detection on the fields a request depends on. A benefit response is turned into local data in a
 * fixed order. SetNDCDictionary maps the response's product codes to medids, and GetMedId,
 * GetGenericAlternative and DrugPreFetch all read that map. SetNCPDPDictionary fills pharmacy
 * names and pharmacy DTOs. Database work locks on the ObjectContext, so instances sharing one
 * context run their queries one at a time.
 */
using AppService.Core.Models.Surescripts;
using cyviRix.Framework;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.CommonMappers;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Database;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Serialization;
using Surescripts.RFS;
using AppService.Core.Models.Common;
using AppService.Core.Models.Surescripts.Medication;
using AppService.Core.Models.Surescripts.RFS;

namespace cyviRix.FrameworkBO.Util.Surescripts.RFS
{
	using PMBC = AppService.Core.Models.Surescripts.PMBC;

	/// <summary>
	/// Abstract base that keeps per-instance caches for one benefit response, plus static
	/// code-to-label tables shared by every instance and by the static helpers.
	/// </summary>
	public abstract class SurescriptsCommonRFS
	{
		/// <summary>
		/// NCPDPID to pharmacy display name. A name carried in the response is added first, and
		/// SetNCPDPDictionary adds a database name only when the key is still absent.
		/// </summary>
		protected Dictionary<string, string> NCPDPDictionary = new Dictionary<string, string>();
		/// <summary>
		/// NCPDPID (MasterPharmacy.PharmacyID) to a PharmacyDto built from the first active
		/// ListPharmacy linked to that master pharmacy.
		/// </summary>
		protected Dictionary<string, PharmacyDto> PharmacyDictionary = new Dictionary<string, PharmacyDto>();
		/// <summary>
		/// Normalized 11-character product code (see ConvertNDC2PMID) to the medid of the matching
		/// fdb_packageddrug row. It is filled by SetNDCDictionary and read by every GetMedId
		/// overload and by DrugPreFetch.
		/// </summary>
		protected Dictionary<string, int> NDCDictionary = new Dictionary<string, int>();
		/// <summary>
		/// Normalized product code to DrugDto. A null value records a code that was already
		/// searched for and not found, so DrugPreFetch does not query for it again.
		/// </summary>
		protected Dictionary<string, DrugDto> DrugDictionary = new Dictionary<string, DrugDto>();
		protected static Dictionary<string, string> FormularyStatusDictionary;
		protected static Dictionary<string, string> FormularyCoverageDictionary;
		protected static Dictionary<string, string> QuantityTimePeriodDictionary;
		protected static Dictionary<string, string> StepDiagnosisCodeDictionary;
		protected static Dictionary<string, string> TextMessageTypeDictionary;
		protected static Dictionary<string, string> PharmacyTypeDictionary;
		protected static Dictionary<string, string> QuantityCodeListQualifierDictionary;
		protected static Dictionary<string, string> PriorAuthorizationStatusDictionary;
		protected static Dictionary<string, string> CompoundInfoDictionary;

		/// <summary>
		/// Builds every static table once per AppDomain, before first use. Dictionary.Add throws on
		/// a duplicate key, so each key below must stay unique within its table.
		/// </summary>
		static SurescriptsCommonRFS()
		{
			FormularyStatusDictionary = new Dictionary<string, string>();
			FormularyCoverageDictionary = new Dictionary<string, string>();
			QuantityTimePeriodDictionary = new Dictionary<string, string>();
			StepDiagnosisCodeDictionary = new Dictionary<string, string>();
			TextMessageTypeDictionary = new Dictionary<string, string>();
			PharmacyTypeDictionary = new Dictionary<string, string>();
			QuantityCodeListQualifierDictionary = new Dictionary<string, string>();
			PriorAuthorizationStatusDictionary = new Dictionary<string, string>();
			CompoundInfoDictionary = new Dictionary<string, string>();
			// Keys are the enum member names produced by ToString, so lookups must use the same
			// names and not the serialized XML codes.
			PharmacyTypeDictionary.Add(PharmacyType1.Item90DayAtRetail.ToString(), "Retail (90 Day)");
			PharmacyTypeDictionary.Add(PharmacyType1.Mail.ToString(), "Mail");
			PharmacyTypeDictionary.Add(PharmacyType1.Retail.ToString(), "Retail");
			PharmacyTypeDictionary.Add(PharmacyType1.Specialty.ToString(), "Specialty");
			// Labels start with " - " so a caller can append them directly after a quantity. Two
			// qualifier codes share each of the first two labels.
			QuantityCodeListQualifierDictionary.Add(QuantityCodeListQualifierCode.Item40.ToString(), " - Remaining Qty");
			QuantityCodeListQualifierDictionary.Add(QuantityCodeListQualifierCode.UQ.ToString(), " - Remaining Qty");
			QuantityCodeListQualifierDictionary.Add(QuantityCodeListQualifierCode.Item87.ToString(), " - Quantity Received");
			QuantityCodeListQualifierDictionary.Add(QuantityCodeListQualifierCode.CF.ToString(), " - Quantity Received");
			QuantityCodeListQualifierDictionary.Add(QuantityCodeListQualifierCode.QS.ToString(), " - Quantity Sufficient");
			PriorAuthorizationStatusDictionary.Add(PriorAuthorizationStatusCode.A.ToString(), "Approved");
			PriorAuthorizationStatusDictionary.Add(PriorAuthorizationStatusCode.D.ToString(), "Denied");
			PriorAuthorizationStatusDictionary.Add(PriorAuthorizationStatusCode.F.ToString(), "Deferred");
			PriorAuthorizationStatusDictionary.Add(PriorAuthorizationStatusCode.N.ToString(), "Not Required");
			PriorAuthorizationStatusDictionary.Add(PriorAuthorizationStatusCode.R.ToString(), "Requested");
			CompoundInfoDictionary.Add(CompoundCode.Item0.ToString(), "Not Specified");
			CompoundInfoDictionary.Add(CompoundCode.Item1.ToString(), "Not a Compound—Medication that is available commercially as a dispensable product");
			CompoundInfoDictionary.Add(CompoundCode.Item2.ToString(), "Compound");

			// The "#" entry is a format template whose {0} takes a preferred level number. It does
			// not match a literal status code.
			FormularyStatusDictionary.Add("-1", "Unknown");
			FormularyStatusDictionary.Add("0", "Not Reimbursable");
			FormularyStatusDictionary.Add("1", "Not Formulary");
			FormularyStatusDictionary.Add("2", "On-Formulary/Non-Preferred");
			FormularyStatusDictionary.Add("#", "On-Formulary/Preferred Level {0}");
			FormularyCoverageDictionary.Add("DE", "Product Coverage Exclusion");
			FormularyCoverageDictionary.Add("PA", "Prior Authorization");
			FormularyCoverageDictionary.Add("MN", "Medical Necessity");
			FormularyCoverageDictionary.Add("ST", "Step Therapy");
			FormularyCoverageDictionary.Add("GL", "Gender Limit");
			FormularyCoverageDictionary.Add("AL", "Age Limit");
			FormularyCoverageDictionary.Add("QL", "Quantity Limit");
			FormularyCoverageDictionary.Add("SM", "Step Medication");
			// TM and RD have empty labels, so in GetOldCoverageFactors only the detail text that
			// follows is shown for those rows.
			FormularyCoverageDictionary.Add("TM", string.Empty);
			FormularyCoverageDictionary.Add("RD", string.Empty);
			// Templates containing {0} are filled with the row's QuantityUnits by
			// GetOldCoverageFactors. For example, DY with units 30 gives "30 Days".
			QuantityTimePeriodDictionary.Add("DY", "{0} Days");
			QuantityTimePeriodDictionary.Add("LT", "Lifetime");
			QuantityTimePeriodDictionary.Add("PD", "Per Dispensing");
			QuantityTimePeriodDictionary.Add("SP", "Date Range");
			QuantityTimePeriodDictionary.Add("CY", "{0} Calendar Years");
			QuantityTimePeriodDictionary.Add("CQ", "{0} Calendar Quarters");
			QuantityTimePeriodDictionary.Add("CM", "{0} Calendar Months");
			// Used for SM (step) rows to name the diagnosis code system in front of the diagnosis
			// code.
			StepDiagnosisCodeDictionary.Add("01", "ICD9");
			StepDiagnosisCodeDictionary.Add("02", "ICD10");
			StepDiagnosisCodeDictionary.Add("03", "NCCI");
			StepDiagnosisCodeDictionary.Add("04", "SNOMED");
			StepDiagnosisCodeDictionary.Add("05", "CDT");
			StepDiagnosisCodeDictionary.Add("06", "FDB-MDDB");
			StepDiagnosisCodeDictionary.Add("07", "DSM IV");
			// Looked up with a TM row's TextMessageType and with an RD row's ResourceLinkType,
			// where the label becomes the link text.
			TextMessageTypeDictionary.Add("AL", "Age Limits");
			TextMessageTypeDictionary.Add("CP", "Copay");
			TextMessageTypeDictionary.Add("DE", "Product Coverage Exclusion");
			TextMessageTypeDictionary.Add("FM", "Formulary");
			TextMessageTypeDictionary.Add("GI", "Text");
			TextMessageTypeDictionary.Add("GL", "Gender Limits");
			TextMessageTypeDictionary.Add("PA", "Prior Authorization");
			TextMessageTypeDictionary.Add("QL", "Quantity Limits");
			TextMessageTypeDictionary.Add("ST", "Step Therapy");
		}

		/// <summary>
		/// This compares the parameter values currently found in doc with the Key/Value pairs saved
		/// from the previous run. The out parameter always receives the new set. It returns None
		/// when nothing changed, Action when something changed and a required value is empty, and
		/// Info for any other change.
		/// </summary>
		/// <summary>The value a coverage field had when it was last read, and whether the request needs it.</summary>
		public class CheckChangeParameters
		{
			/// <summary>
			/// Stored as invariant-culture text, empty when the property path gave null. It is
			/// compared by plain string equality on the next call.
			/// </summary>
			public string Value { get; set; }
			public bool Required { get; set; }
		}

		/// <summary>
		/// Reads the fields the feature's XML names (Field elements: Description, Property as a dotted path from the
		/// visit medication, Required) and compares them with <paramref name="fields"/>, which then holds the values
		/// read. validParameters gets each value that is set, by description and property. Returns insufficient when
		/// a required value is missing, unchanged when every value is as before, otherwise processing.
		/// </summary>
		internal static StatusEnum CheckChanges(RelVisitMedication relVisitMedication, XDocument listProductParameterXML, string requiredFieldsPath,
			Dictionary<Tuple<string, string>, string> validParameters, ref Dictionary<string, CheckChangeParameters> fields)
		{
			bool changed = false;
			bool missingRequired = false;
			// When there is no parameter XML, nothing is read, and the method returns unchanged
			// without touching the dictionaries.
			var requiredFields = listProductParameterXML == null ? new XElement[] { } : listProductParameterXML.XPathSelectElements(requiredFieldsPath);
			foreach (var requiredField in requiredFields)
			{
				string desc = requiredField.GetAttributeValue<string>("Description", string.Empty);
				string prop = requiredField.GetAttributeValue<string>("Property", string.Empty);
				bool required = requiredField.GetAttributeValue<bool>("Required", false);
				// Fields without a Property path are ignored entirely. They count neither as a
				// change nor as missing.
				if (string.IsNullOrEmpty(prop))
				{
					continue;
				}
				// Walks the dotted path one property at a time by reflection from the medication.
				// For "A.B" it reads relVisitMedication.A and then that object's B. An unknown
				// property name or a null along the way yields null rather than an exception.
				object value = relVisitMedication;
				foreach (string part in prop.Split('.'))
				{
					value = value?.GetType().GetProperty(part)?.GetValue(value);
				}
				// Invariant culture keeps numbers and dates in the same text form from one run to
				// the next, so a culture switch does not look like a change.
				string val = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
				if (string.IsNullOrEmpty(val))
				{
					// An empty value only matters when the field is marked Required. Optional
					// empty fields are simply not reported.
					missingRequired |= required;
				}
				else
				{
					// Keyed by (Description, Property). Empty values are never written here, and
					// an entry left over from an earlier call is not removed.
					validParameters[Tuple.Create(desc, prop)] = val;
				}
				CheckChangeParameters previous;
				// A description seen for the first time counts as a change, so the first call with
				// any readable field returns processing unless a required value is missing.
				// Descriptions that have dropped out of the XML do not count.
				if (!fields.TryGetValue(desc, out previous) || previous.Value != val)
				{
					changed = true;
				}
				// The caller's dictionary is updated in place with the new value, so it becomes
				// the baseline for the next comparison.
				fields[desc] = new CheckChangeParameters { Value = val, Required = required };
			}
			// A missing required value wins over the change check, so insufficient is returned
			// even when nothing changed.
			if (missingRequired)
			{
				return StatusEnum.insufficient;
			}
			return changed ? StatusEnum.processing : StatusEnum.unchanged;
		}

		/// <summary>
		/// Sends a benefit request to the clearinghouse through the integration hub (the hub's request form: the
		/// action, a request id and the options as its contents) and reads the SCRIPT message it answers with.
		/// </summary>
		protected static MessageType SendBenefitRequest(cyviRix.Framework.Context.PRMServerContext serverContext, INorsaviaClientUtil norsaviaClientUtil, string requestType, string requestAction, object options)
		{
			// The empty request's root must already contain action, RequestId and contents
			// elements. Otherwise the Element calls below return null and throw.
			XDocument request = NorsaviaClientUtil.CreateEmptyRequest();
			request.Root.Element("action").Value = requestAction;
			// The "N" format gives 32 hex digits without hyphens, and each send gets a new id.
			request.Root.Element("RequestId").Value = Guid.NewGuid().ToString("N");
			// The serializer uses the runtime type of options, which must be non-null and
			// serializable by XmlSerializer.
			var serializer = new XmlSerializer(options.GetType());
			var contents = new XDocument();
			using (var writer = contents.CreateWriter())
			{
				serializer.Serialize(writer, options);
			}
			// Only the serialized root element is placed under contents, without an XML
			// declaration.
			request.Root.Element("contents").Add(contents.Root);
			// A caller-supplied client utility is used when given. Otherwise a new
			// NorsaviaClientUtil is created for this one call.
			string reply = (norsaviaClientUtil ?? new NorsaviaClientUtil()).SendSyncNorsaviaMessage(serverContext, requestType, request.ToString());
			// Matches on local name only, so a Message element is found whatever namespace the
			// reply wraps it in. The first one in document order is used.
			XElement message = XDocument.Parse(reply).Descendants().FirstOrDefault(e => e.Name.LocalName == "Message");
			// Returns null when the reply contains no Message element. A reply that is not XML
			// makes XDocument.Parse throw.
			return message == null ? null : XElementObjectSerializer.FromXmlString<MessageType>(message.ToString());
		}

		/// <summary>
		/// Previous values come from a Parameters document of Parameter Key/Value elements, and
		/// current values from attributes of elements in doc located by each field's XPath and
		/// XAttribute. The status test order matters: an unchanged set returns None even when a
		/// required value is still empty, so Action is only raised on the call where something
		/// changed.
		/// </summary>
		internal static StatusEnum CheckChanges(XDocument doc, XDocument listProductParameterXML, string requiredFieldsPath, string previousParameters, out string parameters)
		{
			bool defChange = false;
			bool missingRequired = false;
			Dictionary<string, string> previous = new Dictionary<string, string>();
			// A null or empty previous string is treated as an empty Parameters document, so every
			// field counts as new on the first run.
			XDocument prev = XDocument.Parse(!string.IsNullOrEmpty(previousParameters) ? previousParameters : "<Parameters/>");
			var prevParameters = prev.XPathSelectElements("//Parameter");
			foreach (var prevParameter in prevParameters)
			{
				string key = prevParameter.GetAttributeValue<string>("Key", string.Empty);
				string value = prevParameter.GetAttributeValue<string>("Value", string.Empty);
				// When the same Key appears twice, the first value is kept and blank keys are
				// dropped.
				if (!string.IsNullOrEmpty(key) && !previous.ContainsKey(key))
				{
					previous.Add(key, value);
				}
			}

			XDocument ret = XDocument.Parse("<Parameters/>");
			var requiredFields = listProductParameterXML == null ? new XElement[] { } : listProductParameterXML.XPathSelectElements(requiredFieldsPath);
			foreach (var requiredField in requiredFields)
			{
				string desc = requiredField.GetAttributeValue<string>("Description", string.Empty);
				string prop = requiredField.GetAttributeValue<string>("Property", string.Empty);
				string xpath = requiredField.GetAttributeValue<string>("XPath", string.Empty);
				string xattr = requiredField.GetAttributeValue<string>("XAttribute", string.Empty);
				bool required = requiredField.GetAttributeValue<bool>("Required", false);

				// Only fields with a Property attribute take part. The Property value itself is
				// not used here; values come from XPath and XAttribute.
				if (!string.IsNullOrEmpty(prop))
				{
					string val = string.Empty;
					// When XPath selects nothing, the value is empty, which marks a required field
					// as missing and can still differ from a stored value.
					var sel = doc.XPathSelectElement(xpath);
					if (sel != null)
					{
						val = sel.GetAttributeValue<string>(xattr, string.Empty);
					}
					bool isSet = !string.IsNullOrEmpty(val);
					if (!isSet && required)
					{
						missingRequired = true;
					}
					// A description absent from the previous set is a change, just like a
					// different value. For example, previous Value "" and current "" is no change,
					// but "A" becoming "" is.
					if (!previous.ContainsKey(desc))
					{
						defChange = true;
					}
					else if(previous[desc] != val)
					{
						defChange = true;
					}
					// Every participating field is written, empty or not, so the output is the
					// complete baseline for the next call.
					ret.Root.Add(new XElement("Parameter", new XAttribute("Key", desc), new XAttribute("Value", val)));
				}
			}

			parameters = ret.ToString();
			// The comparison result is checked only after parameters has been assigned, so the out
			// value is set on every return path.
			if (!defChange)
			{
				return StatusEnum.None;
			}

			if (missingRequired)
			{
				return StatusEnum.Action;
			}

			return StatusEnum.Info;
		}

		#region SCRIPT SCRIPTMESSAGE
		/// <summary>
		/// Validates the message text against the embedded SCRIPT schema set and returns true only
		/// when loading raised no validation event. Error details are left in _xmlSchemaError for
		/// the caller to read.
		/// </summary>
		protected bool Validate(string message, string namespaceURI)
		{
			try
			{
				// Cleared at the start, so the buffer holds only the errors from this call.
				_xmlSchemaError = new StringBuilder();
				XmlReaderSettings rs = new XmlReaderSettings();
				Assembly self = Assembly.GetExecutingAssembly();
				// The seven schemas are read again from the assembly's embedded resources on each
				// call. The resource names must match the embedded file paths exactly.
				rs.Schemas.Add(XmlSchema.Read(XmlReader.Create(self.GetManifestResourceStream("cyviRix.FrameworkBO.Util.Surescripts.Schema.RFS.ecl.xsd")), null));
				rs.Schemas.Add(XmlSchema.Read(XmlReader.Create(self.GetManifestResourceStream("cyviRix.FrameworkBO.Util.Surescripts.Schema.RFS.datatypes.xsd")), null));
				rs.Schemas.Add(XmlSchema.Read(XmlReader.Create(self.GetManifestResourceStream("cyviRix.FrameworkBO.Util.Surescripts.Schema.RFS.structures.xsd")), null));
				rs.Schemas.Add(XmlSchema.Read(XmlReader.Create(self.GetManifestResourceStream("cyviRix.FrameworkBO.Util.Surescripts.Schema.RFS.specialized.xsd")), null));
				rs.Schemas.Add(XmlSchema.Read(XmlReader.Create(self.GetManifestResourceStream("cyviRix.FrameworkBO.Util.Surescripts.Schema.RFS.pa-structures.xsd")), null));
				rs.Schemas.Add(XmlSchema.Read(XmlReader.Create(self.GetManifestResourceStream("cyviRix.FrameworkBO.Util.Surescripts.Schema.RFS.script.xsd")), null));
				rs.Schemas.Add(XmlSchema.Read(XmlReader.Create(self.GetManifestResourceStream("cyviRix.FrameworkBO.Util.Surescripts.Schema.RFS.transport.xsd")), null));
				rs.ValidationType = System.Xml.ValidationType.Schema;
				rs.ValidationEventHandler += new ValidationEventHandler(ValidationHandler_Error);
				// Validation happens while the document loads. Schema errors do not throw; they go
				// to ValidationHandler_Error and are detected by the length check below.
				XDocument xDoc = XDocument.Load(XmlReader.Create(new StringReader(message), rs));
				if (_xmlSchemaError.Length > 0)
				{
					return false;
				}
			}
			catch (System.Xml.XmlException ex)
			{
				// Badly formed XML stops the load with an XmlException, which is recorded in the
				// same buffer. Exceptions of other types are not caught here.
				_xmlSchemaError.AppendFormat("Validate XML Failure: {0}", ex.ToString());
				return false;
			}

			return true;
		}

		/// <summary>
		/// Appends each validation message and, when an exception is attached, its line and
		/// position. It creates the buffer if it is still null.
		/// </summary>
		private void ValidationHandler_Error(object sender, ValidationEventArgs ex)
		{
			if (_xmlSchemaError == null)
			{
				_xmlSchemaError = new StringBuilder();
			}
			_xmlSchemaError.AppendLine(ex.Message);
			if (ex.Exception != null)
			{
				_xmlSchemaError.AppendFormat(" line number: {0} position: {1}\n", ex.Exception.LineNumber, ex.Exception.LinePosition);
			}
		}

		/// <summary>
		/// Returns an empty string for null and a trimmed copy otherwise, so callers can
		/// concatenate without null checks.
		/// </summary>
		protected string Clip(string s)
		{
			if (s == null)
			{
				return string.Empty;
			}

			return s.Trim();
		}

		/// <summary>
		/// Returns the input unchanged when it is null, empty, non-numeric, or has more than two
		/// decimal places. Otherwise it prefixes "$" and pads to two decimals.
		/// </summary>
		protected string FormatDollarAmount(string amount)
		{
			if (string.IsNullOrEmpty(amount))
			{
				return amount;
			}

			if (!cyviRix.Prm.BusinessObject.RelVisitMedication.isQuantityNumeric(amount, true))
			{
				return amount;
			}
			string returnString = cyviRix.Prm.BusinessObject.SIGDetail.SurescriptsNumericTrim(amount);
			if (!returnString.Contains("."))
			{
				return "$" + returnString;
			}
			// Counts the digits after the point. If the trimmed text is "12.5", the count is 1,
			// one "0" is added, and the result is "$12.50". For "12" the earlier branch gives
			// "$12".
			int decimalcount = returnString.Length - (returnString.IndexOf('.') + 1);
			if (decimalcount > 2)
			{
				return amount;
			}
			for (int i = decimalcount; i < 2; i++)
			{
				returnString = returnString + "0";
			}
			return "$" + returnString;
		}

		/// <summary>
		/// Collects pharmacy ids from the patient-specific pricing coverages of each requested
		/// medication and each alternative. It records the response's business names, then loads
		/// the matching master pharmacies to fill names and PharmacyDtos. Ids already in
		/// NCPDPDictionary from earlier calls are skipped and not queried again.
		/// </summary>
		protected void SetNCPDPDictionary(ObjectContext context, global::Surescripts.RFS.BenefitResponse benefitResponse, ListPharmacy selectedPharmacy)
		{
			if (benefitResponse == null) { return; }
			// Holds only ids new to this call, so each is queried at most once even if it appears
			// under many medications.
			List<string> ncpdpList = new List<string>();
			if (benefitResponse.MedicationRequestedInformation != null)
			{
				foreach (var medreqinf in benefitResponse.MedicationRequestedInformation)
				{
					if (medreqinf.PatientSpecificPricingCoverages != null)
					{
						foreach (var pspc in medreqinf.PatientSpecificPricingCoverages)
						{
							if (pspc.Pharmacy != null)
							{
								if (!string.IsNullOrEmpty(pspc.Pharmacy.Identification.NCPDPID))
								{
									if (!ncpdpList.Contains(pspc.Pharmacy.Identification.NCPDPID))
									{
										// An id gets into ncpdpList only when it is not yet in
										// NCPDPDictionary. The dictionary entry is added only when
										// the response carries a business name.
										if (!NCPDPDictionary.ContainsKey(pspc.Pharmacy.Identification.NCPDPID))
										{
											ncpdpList.Add(pspc.Pharmacy.Identification.NCPDPID);
											if (!string.IsNullOrEmpty(pspc.Pharmacy.BusinessName))
											{
												NCPDPDictionary.Add(pspc.Pharmacy.Identification.NCPDPID, pspc.Pharmacy.BusinessName);
											}
										}
									}
								}
							}
						}
					}

					if (medreqinf.AlternativeMedicationInformation != null)
					{
						foreach (var almedinf in medreqinf.AlternativeMedicationInformation)
						{
							if (almedinf.PatientSpecificPricingCoverages != null)
							{
								foreach (var pspc in almedinf.PatientSpecificPricingCoverages)
								{
									if (pspc.Pharmacy != null)
									{
										if (!string.IsNullOrEmpty(pspc.Pharmacy.Identification.NCPDPID))
										{
											if (!ncpdpList.Contains(pspc.Pharmacy.Identification.NCPDPID))
											{
												if (!NCPDPDictionary.ContainsKey(pspc.Pharmacy.Identification.NCPDPID))
												{
													ncpdpList.Add(pspc.Pharmacy.Identification.NCPDPID);
													if (!string.IsNullOrEmpty(pspc.Pharmacy.BusinessName))
													{
														NCPDPDictionary.Add(pspc.Pharmacy.Identification.NCPDPID, pspc.Pharmacy.BusinessName);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// The query is skipped when the context is disposed or no new ids were found.
			if (!context.IsDisposed && ncpdpList.Count > 0)
			{
				// Locking the context serializes this with the other query methods here that share
				// it.
				lock (context)
				{
					DynamicQualifier dq = new DynamicQualifier();
					// One OR condition over all collected ids, so a single fetch loads every
					// master pharmacy, with the spans for its list pharmacies and clearinghouse.
					dq.AppendMultipleOrCondition("PharmacyID", DynamicQualifier.ComparisonType.Equal, ncpdpList);
					FetchSpecification<MasterPharmacy> fs = new FetchSpecification<MasterPharmacy>(context);
					fs.Qualifier = dq.Qualifer;
					fs.Spans = new string[] { "ListPharmacyMasterPharmacy", "PharmacyClearinghouse" };
					IEntityObjectList<MasterPharmacy> masterPharmacies = fs.GetObjects(false);
					foreach (MasterPharmacy mp in masterPharmacies)
					{
						// Response names stay in place, and the database name only fills ids the
						// response left unnamed.
						if (!NCPDPDictionary.ContainsKey(mp.PharmacyID))
						{
							NCPDPDictionary.Add(mp.PharmacyID, mp.Name);
						}
						if (!PharmacyDictionary.ContainsKey(mp.PharmacyID))
						{
							ListPharmacyFactory localLPFactory = new ListPharmacyFactory(context);
							// Only an active list pharmacy qualifies. When none exists, the id
							// gets a name but no PharmacyDto.
							ListPharmacy localLP = localLPFactory.FindFirst("MasterPharmacyUid = {0} and Inactive = 0", mp.MasterPharmacyUid);
							if (localLP != null)
							{
								AppService.Core.Models.Common.PhoneNumberDto phoneRoot1 = PhoneMapper.MapPhoneToPhoneNumberDto(localLP.Phone1);
								AppService.Core.Models.Common.PhoneNumberDto phoneRoot2 = PhoneMapper.MapPhoneToPhoneNumberDto(localLP.Phone2);
								AppService.Core.Models.Common.PhoneNumberDto phoneRoot3 = PhoneMapper.MapPhoneToPhoneNumberDto(localLP.Phone3);
								// Phone is the first non-null of the three mapped phones, or null
								// when all three are null.
								AppService.Core.Models.Common.PhoneNumberDto phoneRoot = phoneRoot1 ?? phoneRoot2 ?? phoneRoot3 ?? null;
								PharmacyDictionary.Add(
									mp.PharmacyID,
									new PharmacyDto()
									{
										Id = localLP.PharmacyUid,
										Name = localLP.Name,
										Address = AddressMapper.MapAddressToAddressDto(localLP.Address),
										Phone = phoneRoot,
										Phone1 = phoneRoot1,
										Phone2 = phoneRoot2,
										Phone3 = phoneRoot3,
										IsMailOrder = localLP.MasterPharmacyUid != Guid.Empty ? localLP.MasterPharmacy.MailOrderEnabled : false,
										MasterPharmacy = localLP.MasterPharmacyUid != Guid.Empty ? new MasterPharmacyDto()
										{
											Id = localLP.MasterPharmacyUid,
											Name = localLP.MasterPharmacy.Name,
											PharmacyClearinghouseUid = localLP.MasterPharmacy.PharmacyClearinghouseUid,
											ServiceLevelCode = localLP.MasterPharmacy.ServiceLevelCodeNull,
											IsFaxOnly = localLP.MasterPharmacy.IsFaxOnly,
											IsEpcsPharmacy = localLP.MasterPharmacy.IsEPCSPharmacy,
											PharmacyClearinghouseInactivateFaxOnly = localLP.MasterPharmacy.PharmacyClearinghouseUid != Guid.Empty ? localLP.MasterPharmacy.PharmacyClearinghouse.InactivateFaxOnly : false,
											PharmacyClearinghouseInactive = localLP.MasterPharmacy.PharmacyClearinghouseUid != Guid.Empty ? localLP.MasterPharmacy.PharmacyClearinghouse.Inactive : false,
											MailOrderEnabled = localLP.MasterPharmacy.MailOrderEnabled,
											Address = AddressMapper.MapAddressToAddressDto(localLP.MasterPharmacy.Address),
											Inactive = localLP.MasterPharmacy.Inactive,
											ConfiguredForEPrescribing = (1 & localLP.MasterPharmacy.ServiceLevelCode) == 1,
											PharmacyClearinghouse = localLP.MasterPharmacy.PharmacyClearinghouseUid != Guid.Empty ? new PharmacyClearinghouseDto()
											{
												Id = localLP.MasterPharmacy.PharmacyClearinghouseUid,
												Name = localLP.MasterPharmacy.PharmacyClearinghouse.Name,
												TestMode = localLP.MasterPharmacy.PharmacyClearinghouse.TestMode,
												Inactive = localLP.MasterPharmacy.PharmacyClearinghouse.Inactive,
												AssemblyQualifiedName = localLP.MasterPharmacy.PharmacyClearinghouse.AssemblyQualifiedName,
												ExternalId = localLP.MasterPharmacy.PharmacyClearinghouse.ExternalID
											} : null,
											NPI = localLP.MasterPharmacy.NPI,
											Phone1 = PhoneMapper.MapPhoneToPhoneNumberDto(localLP.MasterPharmacy.Phone1),
											Phone2 = PhoneMapper.MapPhoneToPhoneNumberDto(localLP.MasterPharmacy.Phone2),
											Phone3 = PhoneMapper.MapPhoneToPhoneNumberDto(localLP.MasterPharmacy.Phone3),
											Email = localLP.MasterPharmacy.Email
										} : null,
										PharmacyId = localLP.PharmacyUid,
										SelectedPharmacy = selectedPharmacy == null ? false : selectedPharmacy.PharmacyUid == localLP.PharmacyUid,
										Inactive = localLP.Inactive
									});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gathers product codes from each requested medication, its representative-coverage step
		/// drugs, and each alternative and its step drugs. It normalizes them with ConvertNDC2PMID
		/// and loads the matching packaged drugs in one query to map code to medid.
		/// </summary>
		protected void SetNDCDictionary(ObjectContext context, global::Surescripts.RFS.BenefitResponse benefitResponse)
		{
			if (benefitResponse == null) { return; }
			List<string> ndcList = new List<string>();
			if (benefitResponse.MedicationRequestedInformation != null)
			{
				foreach (var medreqinf in benefitResponse.MedicationRequestedInformation)
				{
					if (medreqinf.MedicationRequested != null)
					{
						if (medreqinf.MedicationRequested.DrugCoded != null)
						{
							if (medreqinf.MedicationRequested.DrugCoded.ProductCode != null)
							{
								if (!string.IsNullOrEmpty(medreqinf.MedicationRequested.DrugCoded.ProductCode.Code))
								{
									// Codes are normalized before de-duplication, so
									// "1234-5678-90" and "01234567890" count as one entry.
									string pmid = ConvertNDC2PMID(medreqinf.MedicationRequested.DrugCoded.ProductCode.Code);
									if (!ndcList.Contains(pmid))
									{
										ndcList.Add(pmid);
									}
								}
							}
						}
					}

					if (medreqinf.RepresentativeFormularyCoverage != null)
					{
						if (medreqinf.RepresentativeFormularyCoverage.FormularyAndCoverage != null)
						{
							if (medreqinf.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null)
							{
								if (medreqinf.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors.StepDrug != null)
								{
									foreach (var stepdrug in medreqinf.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors.StepDrug)
									{
										if (stepdrug.StepDrugCoded != null)
										{
											if (stepdrug.StepDrugCoded.ProductCode != null)
											{
												if (!string.IsNullOrEmpty(stepdrug.StepDrugCoded.ProductCode.Code))
												{
													string pmid = ConvertNDC2PMID(stepdrug.StepDrugCoded.ProductCode.Code);
													if (!ndcList.Contains(pmid))
													{
														ndcList.Add(pmid);
													}
												}
											}
										}
									}
								}
							}
						}
					}

					if (medreqinf.AlternativeMedicationInformation != null)
					{
						foreach (var altmedinf in medreqinf.AlternativeMedicationInformation)
						{
							if (altmedinf.AlternativlanleRiation != null)
							{
								if (altmedinf.AlternativlanleRiation.DrugCoded != null)
								{
									if (altmedinf.AlternativlanleRiation.DrugCoded.ProductCode != null)
									{
										if (!string.IsNullOrEmpty(altmedinf.AlternativlanleRiation.DrugCoded.ProductCode.Code))
										{
											string pmid = ConvertNDC2PMID(altmedinf.AlternativlanleRiation.DrugCoded.ProductCode.Code);
											if (!ndcList.Contains(pmid))
											{
												ndcList.Add(pmid);
											}
										}
									}
								}
							}

							if (altmedinf.RepresentativeFormularyCoverage != null)
							{
								if (altmedinf.RepresentativeFormularyCoverage.FormularyAndCoverage != null)
								{
									if (altmedinf.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors != null)
									{
										if (altmedinf.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors.StepDrug != null)
										{
											foreach (var stepdrug in altmedinf.RepresentativeFormularyCoverage.FormularyAndCoverage.CoverageFactors.StepDrug)
											{
												if (stepdrug.StepDrugCoded != null)
												{
													if (stepdrug.StepDrugCoded.ProductCode != null)
													{
														if (!string.IsNullOrEmpty(stepdrug.StepDrugCoded.ProductCode.Code))
														{
															string pmid = ConvertNDC2PMID(stepdrug.StepDrugCoded.ProductCode.Code);
															if (!ndcList.Contains(pmid))
															{
																ndcList.Add(pmid);
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Skipped when nothing was collected or the context is disposed. In that case later
			// GetMedId calls return 0.
			if (ndcList.Count > 0 && !context.IsDisposed)
			{
				lock (context)
				{
					DynamicQualifier dq = new DynamicQualifier();
					dq.AppendMultipleOrCondition("pmid", DynamicQualifier.ComparisonType.Equal, ndcList);
					FetchSpecification<fdb_packageddrug> fs = new FetchSpecification<fdb_packageddrug>(context);
					fs.Qualifier = dq.Qualifer;
					IEntityObjectList<fdb_packageddrug> packagedDrugs = fs.GetObjects(false);
					foreach (fdb_packageddrug pd in packagedDrugs)
					{
						// The first medid stored for a code is kept. Codes with no packaged-drug
						// row never get an entry.
						if (!NDCDictionary.ContainsKey(pd.pmid))
						{
							NDCDictionary.Add(pd.pmid, pd.medid);
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes hyphens and left-pads with zeros to 11 characters. For example, "1234-5678-90"
		/// becomes "1234567890" and then "01234567890". Input already 11 characters or longer is
		/// returned without hyphens and is not cut.
		/// </summary>
		protected string ConvertNDC2PMID(string ndc)
		{
			if (string.IsNullOrEmpty(ndc))
			{
				return string.Empty;
			}
			ndc = ndc.Replace("-", "");
			while (ndc.Length < 11)
			{
				ndc = "0" + ndc;
			}
			return ndc;
		}

		/// <summary>
		/// Loads dispensable-drug rows for a comma-joined code list through the
		/// LoadViewFindDispensableRFS fetch and caches a DrugDto per NDC. The first row for an NDC
		/// wins, and rows with an empty NDC are skipped.
		/// </summary>
		private void retrieveDispensableNDC(ObjectContext context, List<string> ndcList)
		{
			ViewFindDispensableFactory vfdf = new ViewFindDispensableFactory(context);
			// All codes go in one parameter as a single comma-separated string, for example
			// "00000000001,00000000002".
			IEntityObjectList<ViewFindDispensable> vfdList = vfdf.FetchEntityList("LoadViewFindDispensableRFS", new object[] { "@ndclist", string.Join(",", ndcList.ToArray()) });
			foreach (ViewFindDispensable vfd in vfdList)
			{
				if (!string.IsNullOrEmpty(vfd.NDC))
				{
					// Keys are the view's NDC values, so they must match the normalized codes for
					// DrugPreFetch to find them.
					if (!DrugDictionary.ContainsKey(vfd.NDC))
					{
						ViewFindDispensable.UnitDto u = ViewFindDispensable.GetUnit(vfd.DoseForm);
						DrugDictionary.Add(
							vfd.NDC,
							new DrugDto()
							{
								DrugId = vfd.DispensableUid,
								MedId = vfd.MEDID,
								Name = vfd.DrugName,
								ClassId = vfd.ClassIDNull,
								Class = vfd.ClassDescription,
								Ndc = vfd.NDC,

								DrugTypeDescription = vfd.DrugTypeDesc,
								EPrescribeIndicator = ViewFindDispensable.EPrescribeIndicator(vfd.DrugTypeDesc),
								AKAIndicator = ViewFindDispensable.AKAIndicator(vfd.DrugTypeDesc),
								RouteDescription = vfd.Route,
								UnitId = u.Uid,
								UnitName = u.Name,
								UnitOfMeasureId = ViewFindDispensable.GetUnitOfMeasure(vfd.DoseForm),

								Description = vfd.DescDisplay,

								Strength = vfd.Strength,
								StrengthUnits = vfd.StrengthUnits,
								GcnSeqNo = vfd.GCNSeqNoNull,
								Hicl = vfd.HICLNull,
								Rmid = vfd.RMIDNull == null ? 0 : vfd.RMID,
								FederalDeaClassCode = vfd.FederalDEAClassCode,
								MnId = vfd.MNIDNull,

								RxNormCode = vfd.RXNORMCode,
								RxNormQualifier = vfd.RXNORMQualifier
							});
					}
				}
			}
		}

		/// <summary>
		/// Returns the cached DrugDto for a code, loading it only when the code is a known medid in
		/// NDCDictionary. Unknown codes return null without a query.
		/// </summary>
		public DrugDto DrugPreFetch(ObjectContext context, string ndc)
		{
			ndc = ConvertNDC2PMID(ndc);
			lock (context)
			{
				// A null stored for a code is returned as is: the code was already searched for
				// and not found.
				if (DrugDictionary.ContainsKey(ndc))
				{
					return DrugDictionary[ndc];
				}
				else if (NDCDictionary.ContainsKey(ndc))
				{
					// The first lookup for any known code loads drugs for every NDCDictionary code
					// not yet cached, so later calls for the response's other codes hit the cache.
					List<string> missingNDC = new List<string>();
					foreach (string k in NDCDictionary.Keys)
					{
						if (!DrugDictionary.ContainsKey(k))
						{
							missingNDC.Add(k);
						}
					}
					if (missingNDC.Count > 0)
					{
						// get the list
						retrieveDispensableNDC(context, missingNDC);
						// retrieve individual misses, set non-matching lookups to null to mitigate repeated hits on reduced list
						foreach (string k in missingNDC)
						{
							if (!DrugDictionary.ContainsKey(k))
							{
								// A code the bulk fetch missed is retried alone before it is given
								// up on.
								retrieveDispensableNDC(context, new List<string> { k });
							}
							if (!DrugDictionary.ContainsKey(k))
							{
								// Codes still unresolved are stored as null, so they are not
								// fetched again on later calls.
								DrugDictionary.Add(k, null);
							}
						}
					}
					// even got through the bulk retrieval of NDCs set unmatched key to null
					if (!DrugDictionary.ContainsKey(ndc))
					{
						DrugDictionary.Add(ndc, null);
					}
				}
			}

			// Read outside the lock. A code never in NDCDictionary has no entry here and gets
			// null.
			if (DrugDictionary.ContainsKey(ndc))
			{
				return DrugDictionary[ndc];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Return null when the coded drug or its product code is missing. Otherwise they defer to
		/// the string overloads, which go through DrugPreFetch.
		/// </summary>
		protected string DrugTypeDesc(ObjectContext context, global::Surescripts.RFS.DrugCoded1 drugCoded)
		{
			if (drugCoded == null) { return null; }
			if (drugCoded.ProductCode == null) { return null; }
			if (string.IsNullOrEmpty(drugCoded.ProductCode.Code)) { return null; }

			return DrugTypeDesc(context, drugCoded.ProductCode.Code);
		}

		protected string DrugClass(ObjectContext context, global::Surescripts.RFS.DrugCoded1 drugCoded)
		{
			if (drugCoded == null) { return null; }
			if (drugCoded.ProductCode == null) { return null; }
			if (string.IsNullOrEmpty(drugCoded.ProductCode.Code)) { return null; }

			return DrugClass(context, drugCoded.ProductCode.Code);
		}

		/// <summary>
		/// Returns null when DrugPreFetch finds no drug for the code.
		/// </summary>
		protected string DrugTypeDesc(ObjectContext context, string ndc)
		{
			DrugDto d = DrugPreFetch(context, ndc);
			if (d != null)
			{
				return d.DrugTypeDescription;
			}
			else
			{
				return null;
			}
		}

		protected string DrugClass(ObjectContext context, string ndc)
		{
			DrugDto d = DrugPreFetch(context, ndc);
			if (d != null)
			{
				return d.Class;
			}
			else
			{
				return null;
			}
		}

		protected string TherapeuticAlternativeNDCList(ObjectContext context, int medid, bool substituteOnly = false)
		{
			lock (context)
			{
				DbObjectContextCommand cmd = new DbObjectContextCommand("GetRFSTherapeuticAlternatives");
				cmd.AddParameter("@medid", medid);
				if (substituteOnly)
				{
					cmd.AddParameter("@substituteOnly", 1);
				}

				object ret = context.ExecuteScalar(cmd);
				// Returns null when the scalar is not a string, including a null or DBNull result.
				return ret as string;
			}
		}

		/// <summary>
		/// Returns the first entry of type ALT, or null for a null array or no match.
		/// </summary>
		private static T SelectedMedication<T>(T[] meds)
			where T : class, CyviRixtionAlternative
		{
			if (meds == null) return null;
			return meds.FirstOrDefault(m => m.MedicationAlternativeType == MedicationAlternativeTypeEnum.ALT);
		}

		/// <summary>
		/// Returns the first entry of type GEN or TA in array order, or null.
		/// </summary>
		private static T SubstituteMedication<T>(T[] meds)
			where T : class, CyviRixtionAlternative
		{
			if (meds == null) return null;
			return meds.FirstOrDefault(m => m.MedicationAlternativeType == MedicationAlternativeTypeEnum.GEN || m.MedicationAlternativeType == MedicationAlternativeTypeEnum.TA);
		}

		public static MedicationDto GetSelectedMedication(ResponseDto responseRFS)
		{
			if (responseRFS?.Medications == null) return null;
			return SelectedMedication(responseRFS.Medications);
		}

		public static PMBC.MedicationDto GetSelectedMedication(PMBC.ResponseDto responsePMBC)
		{
			if (responsePMBC?.Medications == null) return null;
			return SelectedMedication(responsePMBC.Medications);
		}

		public static MedicationDto GetSubstituteMedication(ResponseDto responseRFS)
		{
			if (responseRFS?.Medications == null) return null;
			return SubstituteMedication(responseRFS.Medications);
		}

		public static PMBC.MedicationDto GetSubstituteMedication(PMBC.ResponseDto responsePMBC)
		{
			if (responsePMBC?.Medications == null) return null;
			return SubstituteMedication(responsePMBC.Medications);
		}

		/// <summary>
		/// With DAW set, or when substitutes are not preferred, the ALT entry is returned.
		/// Otherwise the substitute is returned, falling back to the ALT entry when there is none.
		/// </summary>
		public static MedicationDto GetDisplayMedication(ResponseDto ResponseRFS, bool DAW)
		{
			if (ResponseRFS?.Medications == null) return null;
			MedicationDto selectedMed = GetSelectedMedication(ResponseRFS);
			if (DAW) return selectedMed;
			if (!ResponseRFS.IsSubstitutePreferred) return selectedMed;
			MedicationDto substituteMed = GetSubstituteMedication(ResponseRFS);
			return substituteMed ?? selectedMed;
		}

		/// <summary>
		/// Picks among the PMBC medications. The substitute preference comes from the RFS response
		/// when its HasFormulary is true, and from the PMBC response otherwise, including when the
		/// RFS response is null.
		/// </summary>
		public static PMBC.MedicationDto GetDisplayMedication(PMBC.ResponseDto ResponsePMBC, ResponseDto ResponseRFS, bool DAW)
		{
			if (ResponsePMBC?.Medications == null) return null;
			bool isSubstitutePreferred = ResponseRFS != null && ResponseRFS.HasFormulary != null && ResponseRFS.HasFormulary.Value ? ResponseRFS.IsSubstitutePreferred : ResponsePMBC.IsSubstitutePreferred;
			PMBC.MedicationDto selectedMed = GetSelectedMedication(ResponsePMBC);
			if (DAW) return selectedMed;
			if (!isSubstitutePreferred) return selectedMed;
			PMBC.MedicationDto substituteMed = GetSubstituteMedication(ResponsePMBC);
			return substituteMed ?? selectedMed;
		}

		/// <summary>
		/// Strips "On-Formulary/" and "Level ". For example, "On-Formulary/Preferred Level 2"
		/// becomes "Preferred 2", and "On-Formulary/Non-Preferred" becomes "Formulary".
		/// </summary>
		public static string ConvertFormularyStatusTerse(string formularyStatus)
		{
			if (string.IsNullOrEmpty(formularyStatus)) { return formularyStatus; }
			formularyStatus = formularyStatus.Replace("On-Formulary/", "").Replace("Level ", "");
			if (formularyStatus == "Non-Preferred") { return "Formulary"; }
			if (formularyStatus == "Preferred 1") { return "Preferred 1"; }
			return formularyStatus;
		}

		/// <summary>
		/// Shortens copay text to its leading amounts followed by " ...". For example, "20% + $5"
		/// becomes "20%, $5 ..." and "Tier 2 of 4" becomes "Tier 2 of 4 ...". Text matching none of
		/// the patterns is returned unchanged. Null input makes Regex.Match throw, which is caught,
		/// and the method returns an empty string.
		/// </summary>
		public static string ConvertCopayTerse(string copay)
		{
			try
			{
				string flatCopay = string.Empty;
				string percentageCopay = string.Empty;
				string copayTier = string.Empty;
				string copayType = string.Empty;

				// Each amount has two patterns, one at the start and one after "+ ". When both
				// match, the later pattern's value wins.
				Match m = Regex.Match(copay, @"^[$]([0-9.]+).*");
				if (m.Success) { flatCopay = m.Groups[1].ToString(); }
				m = Regex.Match(copay, @"^.*[+] [$]([0-9.]+).*");
				if (m.Success) { flatCopay = m.Groups[1].ToString(); }
				m = Regex.Match(copay, @"^([0-9.]+)%.*");
				if (m.Success) { percentageCopay = m.Groups[1].ToString(); }
				m = Regex.Match(copay, @"^.*[+] ([0-9.]+)%.*");
				if (m.Success) { percentageCopay = m.Groups[1].ToString(); }
				m = Regex.Match(copay, @"^Tier ([0-9.]+).*");
				if (m.Success) { copayTier = m.Groups[1].ToString(); }
				m = Regex.Match(copay, @"^.*, Tier ([0-9.]+).*");
				if (m.Success) { copayTier = m.Groups[1].ToString(); }

				// copayType is F when the text opens with a dollar amount and a comma, and P
				// otherwise. It only affects the output when both a flat and a percentage amount
				// were found.
				if (flatCopay != null && percentageCopay != null)
				{
					m = Regex.Match(copay, @"^[$]([0-9.]+), .*");
					if (m.Success)
					{
						copayType = "F";
					}
					else
					{
						copayType = "P";
					}
				}

				// Flat and percentage take priority over tier. A tier is shown only when neither
				// amount was found.
				if ((!string.IsNullOrEmpty(flatCopay) && !string.IsNullOrEmpty(percentageCopay)))
				{
					if (copayType == "F")
					{
						copay = "$" + flatCopay + ", " + percentageCopay + "% ...";
					}
					else
					{
						copay = percentageCopay + "%, $" + flatCopay + " ...";
					}
				}
				else if (!string.IsNullOrEmpty(flatCopay))
				{
					copay = "$" + flatCopay + " ...";
				}
				else if (!string.IsNullOrEmpty(percentageCopay))
				{
					copay = percentageCopay + "% ...";
				}
				else if (!string.IsNullOrEmpty(copayTier))
				{
					// Adds the "of N" total when the text contains one, for example "Tier 3 of 5".
					m = Regex.Match(copay, @".* of ([0-9.]+).*");
					if (m.Success)
					{
						copay = "Tier " + copayTier + " of " + m.Groups[1].ToString() + " ...";
					}
					else
					{
						copay = "Tier " + copayTier + " ...";
					}
				}
			}
			catch
			{
				return string.Empty;
			}

			return copay;
		}

		/// <summary>
		/// Builds one display string per stored formulary coverage row for the patient's coverage
		/// org and medid, skipping rows with no CoverageListType. It starts with the type label and
		/// adds the details for AL, QL, SM, TM and RD types. It returns an empty array when there
		/// is no eligibility or the org id is empty.
		/// </summary>
		public static string[] GetOldCoverageFactors(PatienteRxEligibility _pex, int medId)
		{
			List<string> retStrings = new List<string>();
			if (_pex != null && _pex.FormularyCoverageOrgUid != Guid.Empty)
			{
				FormularyCoverageNDCFactory fcf = new FormularyCoverageNDCFactory(_pex.Context);
				IEntityObjectList<FormularyCoverageNDC> fcList = fcf.Find("FormularyCoverageOrgUid = {0} and medid = {1}", _pex.FormularyCoverageOrgUid, medId);
				// For an AL row with AgeMin 18, qualifier Y and no maximum, the text is "Age
				// Limit:  Min: 18 Years". For a QL row with QuantityMax 30, qualifier QY, period
				// DY and units 30, it is "Quantity Limit: 30 Quantity 30 Days". Dates use the
				// current culture's short date form.
				retStrings.AddRange(
					fcList
					.Cast<FormularyCoverageNDC>()
					.Where(x => !string.IsNullOrEmpty(x.CoverageListType))
					.Select(x => string.Format("{0}{1}{2}{3}{4}{5}",
						FormularyCoverageDictionary.ContainsKey(x.CoverageListType) ? FormularyCoverageDictionary[x.CoverageListType] : string.Empty,
							x.CoverageListType == "AL" && (!string.IsNullOrEmpty(x.AgeMinQualifier) || !string.IsNullOrEmpty(x.AgeMaxQualifier)) ? string.Format(": {0}{1}", 
								!string.IsNullOrEmpty(x.AgeMinQualifier) && !string.IsNullOrEmpty(x.AgeMin) ? string.Format(" Min: {0}{1}", x.AgeMin, x.AgeMinQualifier == "D" ? " Days" : x.AgeMinQualifier == "Y" ? " Years" : string.Empty) : string.Empty,
								!string.IsNullOrEmpty(x.AgeMaxQualifier) && !string.IsNullOrEmpty(x.AgeMax) ? string.Format(" Max: {0}{1}", x.AgeMax, x.AgeMaxQualifier == "D" ? " Days" : x.AgeMaxQualifier == "Y" ? " Years" : string.Empty) : string.Empty) : string.Empty,
							x.CoverageListType == "QL" ? 
								string.Format(": {0}{1}{2}{3}", 
									!string.IsNullOrEmpty(x.QuantityMaxQualifier) && !string.IsNullOrEmpty(x.QuantityMax) ? string.Format("{0}{1}{2}", 
										x.QuantityMaxQualifier == "DL" ? " $" : string.Empty,
										x.QuantityMax,
										x.QuantityMaxQualifier == "DS" ? " Days Supply " : x.QuantityMaxQualifier == "FL" ? " Fills " : x.QuantityMaxQualifier == "QY" ? " Quantity " : string.Empty) : string.Empty,
									!string.IsNullOrEmpty(x.QuantityTimePeriod) && QuantityTimePeriodDictionary.ContainsKey(x.QuantityTimePeriod) ? string.Format(QuantityTimePeriodDictionary[x.QuantityTimePeriod], x.QuantityUnits) : string.Empty,
									x.QuantityStartDateNull.HasValue ? string.Format(" Start: {0}", x.QuantityStartDate.ToShortDateString()) : string.Empty,
									x.QuantityEndDateNull.HasValue ? string.Format(" End: {0}", x.QuantityEndDate.ToShortDateString()) : string.Empty) : string.Empty,
							x.CoverageListType == "SM" ? 
								string.Format(": Step {0}{1}{2}{3}{4}{5}",
									x.StepOrder,
									x.StepNumberOfDrugsToTryNull.HasValue ? string.Format(" of {0}", x.StepNumberOfDrugsToTry) : string.Empty,
									GetPackagedDrugDescription(_pex.Context, x.StepNDC),
									!string.IsNullOrEmpty(x.StepDiagnosisQualifier) ? string.Format("{0}{1}", StepDiagnosisCodeDictionary.ContainsKey(x.StepDiagnosisQualifier) ? string.Format(" {0}", StepDiagnosisCodeDictionary[x.StepDiagnosisQualifier]) : string.Empty, string.Format(" Diagnosis Code: {0}", x.StepDiagnosisCode)) : string.Empty,
									!string.IsNullOrEmpty(x.StepClassID) ? string.Format(" Class: {0}", x.StepClassID) : string.Empty,
									!string.IsNullOrEmpty(x.StepSubClassID) ? string.Format(" Class: {0}", x.StepSubClassID) : string.Empty) : string.Empty,
							x.CoverageListType == "TM" && (!string.IsNullOrEmpty(x.TextMessageLong) || !string.IsNullOrEmpty(x.TextMessageShort)) ? 
								string.Format("{0}{1}{2}",
									TextMessageTypeDictionary.ContainsKey(x.TextMessageType) ? string.Format("{0}", TextMessageTypeDictionary[x.TextMessageType]) : string.Empty,
									!string.IsNullOrEmpty(x.TextMessageLong) ? string.Format(" Long: {0}", x.TextMessageLong) : string.Empty,
									!string.IsNullOrEmpty(x.TextMessageShort) ? string.Format(" Short: {0}", x.TextMessageShort) : string.Empty) : string.Empty,
							x.CoverageListType == "RD" && !string.IsNullOrEmpty(x.URL) ?
								string.Format("Resource Link - Drug Specific{0}", TextMessageTypeDictionary.ContainsKey(x.ResourceLinkType) ? ResourceLinkAnchor(x.URL, TextMessageTypeDictionary[x.ResourceLinkType]) : string.Empty) : string.Empty)));
			}

			return retStrings.ToArray();
		}

		/// <summary>
		/// Returns an HTML anchor only for absolute http or https URLs, with the URL and label
		/// HTML-encoded. Any other URL yields just the encoded label.
		/// </summary>
		private static string ResourceLinkAnchor(string url, string label)
		{
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				return string.Format(" <a href='{0}' target='Resource'>{1}</a>", System.Net.WebUtility.HtmlEncode(url), System.Net.WebUtility.HtmlEncode(label));
			}
			return string.Format(" {0}", System.Net.WebUtility.HtmlEncode(label));
		}

		/// <summary>
		/// Looks up the packaged drug whose pmid equals the step code as given, without normalizing
		/// it. It returns descdisplay, or an empty string when there is no row or no description.
		/// </summary>
		private static string GetPackagedDrugDescription(ObjectContext context, string stepNDC)
		{
			lock (context)
			{
				fdb_packageddrugFactory pdFactory = new fdb_packageddrugFactory(context);
				fdb_packageddrug pd = pdFactory.FindFirst("pmid = {0}", stepNDC);
				if (pd != null && !string.IsNullOrEmpty(pd.descdisplay))
				{
					return pd.descdisplay;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Only ND-qualified product codes are looked up. Any other qualifier, a missing code, or a
		/// code absent from NDCDictionary gives 0.
		/// </summary>
		protected int GetMedId(global::Surescripts.RFS.DrugCoded1 drugCoded)
		{
			int medId = 0;
			if (drugCoded != null)
			{
				if (drugCoded.ProductCode != null)
				{
					if (drugCoded.ProductCode.Qualifier == ProductQualifiersCodeExtended.ND.ToString())
					{
						if (!string.IsNullOrEmpty(drugCoded.ProductCode.Code) && NDCDictionary.ContainsKey(ConvertNDC2PMID(drugCoded.ProductCode.Code)))
						{
							medId = NDCDictionary[ConvertNDC2PMID(drugCoded.ProductCode.Code)];
						}
					}
				}
			}
			return medId;
		}

		/// <summary>
		/// Unlike the DrugCoded overload, the product-code qualifier is not checked here. Any code
		/// present in NDCDictionary after normalizing returns its medid.
		/// </summary>
		protected int GetMedId(global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformation mri)
		{
			if (mri == null) { return 0; }
			if (mri.MedicationRequested == null) { return 0; }
			if (mri.MedicationRequested.DrugCoded == null) { return 0; }
			if (mri.MedicationRequested.DrugCoded.ProductCode == null) { return 0; }
			if (string.IsNullOrEmpty(mri.MedicationRequested.DrugCoded.ProductCode.Code)) { return 0; }
			if (!NDCDictionary.ContainsKey(ConvertNDC2PMID(mri.MedicationRequested.DrugCoded.ProductCode.Code))) { return 0; }

			return NDCDictionary[ConvertNDC2PMID(mri.MedicationRequested.DrugCoded.ProductCode.Code)];
		}

		/// <summary>
		/// Same as the requested-medication overload, applied to an alternative's coded drug.
		/// </summary>
		protected int GetMedId(global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation alternative)
		{
			if (alternative == null) { return 0; }
			if (alternative.AlternativlanleRiation == null) { return 0; }
			if (alternative.AlternativlanleRiation.DrugCoded == null) { return 0; }
			if (alternative.AlternativlanleRiation.DrugCoded.ProductCode == null) { return 0; }
			if (string.IsNullOrEmpty(alternative.AlternativlanleRiation.DrugCoded.ProductCode.Code)) { return 0; }
			if (!NDCDictionary.ContainsKey(ConvertNDC2PMID(alternative.AlternativlanleRiation.DrugCoded.ProductCode.Code))) { return 0; }

			return NDCDictionary[ConvertNDC2PMID(alternative.AlternativlanleRiation.DrugCoded.ProductCode.Code)];
		}

		/// <summary>
		/// A one-entry cache of the last medid looked up in GetGenericMedId and its generic medid.
		/// A null generic is cached too, so a medid with no dispensable row is not queried twice in
		/// a row.
		/// </summary>
		private int? _prescribeMedId = null;
		private int? _genericSubstituteMedId = null;

		/// <summary>
		/// Returns null for a medid of 0 or less without touching the cache. Repeating the previous
		/// medid returns the cached generic. Any other medid replaces the cache with a fresh
		/// FDB_Dispensable lookup.
		/// </summary>
		protected int? GetGenericMedId(ObjectContext context, int medid)
		{
			if (medid <= 0)
			{
				return null;
			}
			else if (_prescribeMedId.HasValue && medid == _prescribeMedId.Value)
			{
				return _genericSubstituteMedId;
			}
			else
			{
				_prescribeMedId = medid;
			}

			lock (context)
			{
				FDB_DispensableFactory df = new FDB_DispensableFactory(context);
				FDB_Dispensable d = df.FindFirst("medid = {0}", medid);
				if (d == null)
				{
					_genericSubstituteMedId = null;
				}
				else
				{
					_genericSubstituteMedId = d.genericmedid;
				}
			}

			return _genericSubstituteMedId;
		}

		/// <summary>
		/// Finds the alternative whose medid equals the generic medid of the prescribed medid. It
		/// returns null when there are no alternatives, the medid is below 1, no generic is known,
		/// the drug is already its own generic, or no alternative matches. SetNDCDictionary must
		/// have run first, because the match goes through GetMedId.
		/// </summary>
		protected global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation GetGenericAlternative(
			ObjectContext context, 
			global::Surescripts.RFS.BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation[] alternativeMedicationInformation,
			int medid)
		{
			if (alternativeMedicationInformation == null)
			{
				// Not a changed prescription. This is the original prescription.
				return null;
			}
			else if (medid < 1)
			{
				// Cannot determine generic.
				return null;

			}
			else
			{
				// changed perscription
				int? genericMedid = GetGenericMedId(context, medid);
				if (!genericMedid.HasValue) { return null; }
				if (genericMedid.Value == medid)
				{
					// Original prescription was a generic.
					return null;
				}
				else
				{
					// The first matching alternative in array order is returned. Alternatives
					// whose code is not ND-qualified give medid 0 and never match a real generic.
					foreach (var alt in alternativeMedicationInformation)
					{
						if (genericMedid == GetMedId(alt.AlternativlanleRiation.DrugCoded))
						{
							return alt;
						}
					}
				}
			}
			return null;
		}

		protected enum prmPharmacyTypeEnum
		{
			retail,
			mail,
			specialty,
			longterm
		};

		/// <summary>
		/// Returns retail when there is no pharmacy or no master pharmacy.
		/// </summary>
		protected prmPharmacyTypeEnum GetDisplayPharmacyType(ListPharmacy pharmacy)
		{
			if (pharmacy == null) { return prmPharmacyTypeEnum.retail; }
			if (pharmacy.MasterPharmacyUid == Guid.Empty) { return prmPharmacyTypeEnum.retail; }
			// The MailOrderEnabled flag wins over any specialty entry.
			if (pharmacy.MasterPharmacy.MailOrderEnabled) { return prmPharmacyTypeEnum.mail; }
			foreach (DirectorySpecialtyType.Specialty spec in pharmacy.MasterPharmacy.SpecialtyTypeXML.Specialtys)
			{
				if (spec.Name == "MailOrder") { return prmPharmacyTypeEnum.mail; }
			}
			// Each specialty name is searched across the whole list in priority order MailOrder,
			// Retail, Specialty, LongTerm. So a pharmacy listing both Specialty and Retail is
			// treated as retail. With no matching name the result is retail.
			foreach (DirectorySpecialtyType.Specialty spec in pharmacy.MasterPharmacy.SpecialtyTypeXML.Specialtys)
			{
				if (spec.Name == "Retail") { return prmPharmacyTypeEnum.retail; }
			}
			foreach (DirectorySpecialtyType.Specialty spec in pharmacy.MasterPharmacy.SpecialtyTypeXML.Specialtys)
			{
				if (spec.Name == "Specialty") { return prmPharmacyTypeEnum.specialty; }
			}
			foreach (DirectorySpecialtyType.Specialty spec in pharmacy.MasterPharmacy.SpecialtyTypeXML.Specialtys)
			{
				if (spec.Name == "LongTerm") { return prmPharmacyTypeEnum.longterm; }
			}
			return prmPharmacyTypeEnum.retail;
		}

		/// <summary>
		/// Adds the "On-Formulary/" prefix to statuses that start with "Preferred" and are longer
		/// than that word. For example, "Preferred 2" becomes "On-Formulary/Preferred 2", while
		/// plain "Preferred" is unchanged. Three other fixed spellings are renamed, and everything
		/// else passes through.
		/// </summary>
		protected string AssimilateFormularyStatus(string formularyStatus)
		{
			if (string.IsNullOrEmpty(formularyStatus)) { return formularyStatus; }
			if (formularyStatus.Length > "Preferred".Length && formularyStatus.Substring(0, "Preferred".Length) == "Preferred")
			{
				return "On-Formulary/" + formularyStatus;
			}
			if (formularyStatus == "UNKNOWN") { return "Unknown"; }
			if (formularyStatus == "Not Reimbursable") { return "Non-Reimbursable"; }
			if (formularyStatus == "Not Formulary") { return "Non-Formulary"; }
			return formularyStatus;
		}

		/// <summary>
		/// Collects the messages from the latest Validate call. Validate resets it, and
		/// ValidationHandler_Error appends to it, so subclasses can report why a message failed.
		/// </summary>
		protected StringBuilder _xmlSchemaError = new StringBuilder();

		#endregion
	}
}
