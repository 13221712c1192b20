/*
 * Decides whether a pharmacy refill request can be accepted and helps match it against the
 * patient's medication history. The validation walks the linked visit medication, its SIG and
 * pharmacy, then parses the request XML and compares its fields with the SIG, returning the first
 * failing reason as text; the boolean check reduces that text to a yes or no. The private helpers
 * query the patient's medication history through the same object context: one finds the history
 * entry tied to the outbound order, one picks the latest entry whose FDB medication id and
 * dispense-as-written flag match a list of NDC rows, one adds warnings about later or discontinued
 * entries, and one looks for a later entry through a stored fetch. A separate helper resolves the
 * default fax cover sheet for a service site.
 */
using cyviRix.Framework;
using cyviRix.Framework.Xml;
using Neo.Core;
using System;
using System.Linq;
using Neo.Core.Qualifiers;
using cyviRix.Framework.NeoWrapper;
using AppService.Core;
using cyviRix.Prm.BusinessObject;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using cyviRix.Framework.Utility;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Caching;
using System.Web;
using Dapper;
using cyviRix.Framework.Exceptions;
using cyviRix.Prm.BusinessObject.Interfaces;
using log4net;
using Neo.Framework;

namespace FrameworkBO.Util.NCPDP
{
	public partial class ePrescribeUtil
	{
		/// <summary>
		/// Returns null unless the service site has a cover sheet group with a non-empty group id
		/// and that group has an item flagged as the default.
		/// </summary>
		private static ListFaxCoverSheet GetDefaultCoverSheet(RelVisitMedication rvm, Guid serviceSiteUid)
		{
			ListFaxCoverSheet fax = null;
			if (serviceSiteUid != Guid.Empty)
			{
				RelServiceSiteFaxCoverSheetGroupFactory factory;
				factory = new RelServiceSiteFaxCoverSheetGroupFactory(rvm.Context);
				// Only the first group found for the site is used.
				RelServiceSiteFaxCoverSheetGroup sgroup = factory.FindFirst("ServiceSiteUid={0}", serviceSiteUid);
				FaxCoverSheetItemFactory isf = new FaxCoverSheetItemFactory(rvm.Context);
				if (sgroup != null && sgroup.FaxCoverSheetGroupUid != Guid.Empty)
				{
					FaxCoverSheetItem isheetItem = isf.FindFirst("FaxCoverSheetGroupUid={0} and DefaultCoverSheet={1}", sgroup.FaxCoverSheetGroupUid, true);
					if (isheetItem != null)
					{
						fax = isheetItem.FaxCoverSheet;
					}
				}
			}
			return fax;
		}

		/// <summary>
		/// Runs the checks in a fixed order and returns the first failure as text. An empty string
		/// means the request can be accepted. Each id is checked before the object behind it is
		/// dereferenced, so moving a check can turn a clear reason into a null reference.
		/// </summary>
		public static string ReasonAcceptNotAvailable(MessageERxRefillRequest msg)
		{
			if (msg.RelVisitMedicationUid == Guid.Empty)
			{
				return "Medication not selected";
			}
			if (msg.RelVisitMedication.MedicationSIGUid == Guid.Empty)
			{
				return "Medication not selected";
			}
			// An empty message is reported the same way as a missing medication, and this check
			// must come before the parse below.
			if (string.IsNullOrEmpty(msg.MessageXML))
			{
				return "Medication not selected";
			}
			if (msg.RelVisitMedication.MedicationSIG.PharmacyUid == Guid.Empty)
			{
				return "Pharmacy not selected";
			}
			if (msg.RelVisitMedication.MedicationSIG.Pharmacy.MasterPharmacyUid == Guid.Empty)
			{
				return "Pharmacy not selected";
			}
			if (msg.RelVisitMedication.MedicationSIG.IsControlledDrug)
			{
				if (!msg.RelVisitMedication.MedicationSIG.Pharmacy.MasterPharmacy.IsEPCSPharmacy)
				{
					return "Pharmacy not EPCS enabled";
				}
			}
			XDocument xMessage;
			XmlNamespaceManager ns;
			xMessage = XDocument.Parse(msg.MessageXML);
			// Every XPath below uses the prefix "x", which is bound through this namespace
			// manager.
			ns = XUtil.GetDefaultNamespaceManager(xMessage, "x");
			String newQuantity;
			// The variable holds the potency unit code, not a quantity. String.Empty is passed as
			// the fallback, so a SIG with a non-empty unit code does not match a request that
			// lacks this element.
			newQuantity = XUtil.GetElementValue<String>(xMessage, "//x:MedicationPrescribed/x:Quantity/x:PotencyUnitCode", ns, string.Empty);
			if (newQuantity != msg.RelVisitMedication.MedicationSIG.PotencyUnitCode)
			{
				return "UOM mismatch";
			}
			// Controlled drugs need full patient demographics in the request, and the first
			// missing field is reported.
			if (msg.RelVisitMedication.MedicationSIG.IsControlledDrug)
			{
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Patient/x:Name/x:FirstName", ns, string.Empty)))
				{
					return "Required patient first name not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Patient/x:Name/x:LastName", ns, string.Empty)))
				{
					return "Required patient last name not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Patient/x:Gender", ns, string.Empty)))
				{
					return "Required patient gender not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Patient/x:DateOfBirth/x:Date", ns, string.Empty)))
				{
					return "Required patient date of birth not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Patient/x:Address/x:AddressLine1", ns, string.Empty)))
				{
					return "Required patient address line 1 not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Patient/x:Address/x:City", ns, string.Empty)))
				{
					return "Required patient city not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Patient/x:Address/x:State", ns, string.Empty)))
				{
					return "Required patient state not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Patient/x:Address/x:ZipCode", ns, string.Empty)))
				{
					return "Required patient zip code not in refill request from pharmacy";
				}
			}
			// Controlled drugs also need complete pharmacy identification and address in the
			// request.
			if (msg.RelVisitMedication.MedicationSIG.IsControlledDrug)
			{
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Pharmacy/x:Identification/x:NCPDPID", ns, string.Empty)))
				{
					return "Required pharmacy NCPDP not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Pharmacy/x:Identification/x:NPI", ns, string.Empty)))
				{
					return "Required pharmacy NPI not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Pharmacy/x:StoreName", ns, string.Empty)))
				{
					return "Required pharmacy name not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Pharmacy/x:Address/x:AddressLine1", ns, string.Empty)))
				{
					return "Required pharmacy address line 1 not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Pharmacy/x:Address/x:City", ns, string.Empty)))
				{
					return "Required pharmacy city not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Pharmacy/x:Address/x:State", ns, string.Empty)))
				{
					return "Required pharmacy state not in refill request from pharmacy";
				}
				if (string.IsNullOrEmpty(XUtil.GetElementValue<String>(xMessage, "//x:Pharmacy/x:Address/x:ZipCode", ns, string.Empty)))
				{
					return "Required pharmacy zip code not in refill request from pharmacy";
				}
			}
			// These comparisons are exact string matches, so a quantity of "30" in the SIG does
			// not match "30.0" in the request.
			if (msg.RelVisitMedication.MedicationSIG.DetailQuantity != XUtil.GetElementValue<String>(xMessage, "//x:MedicationPrescribed/x:Quantity/x:Value", ns, string.Empty))
			{
				return "Medication quantity does not match refill request";
			}
			if (msg.RelVisitMedication.MedicationSIG.DetailPatientInstructions != XUtil.GetElementValue<String>(xMessage, "//x:MedicationPrescribed/x:Directions", ns, string.Empty))
			{
				return "Medication patient instructions does not match refill request";
			}
			if (msg.RelVisitMedication.MedicationSIG.DetailFillInstructions != XUtil.GetElementValue<String>(xMessage, "//x:MedicationPrescribed/x:Note", ns, string.Empty))
			{
				return "Medication pharmacy instructions does not match refill request";
			}
			bool requestDispenseAsWritten;
			// Only the literal value "1" counts as dispense as written. Any other value, or a
			// missing element, means substitution is allowed.
			requestDispenseAsWritten = (XUtil.GetElementValue<String>(xMessage, "//x:MedicationPrescribed/x:Substitutions", ns, string.Empty) == "1");
			if (msg.RelVisitMedication.MedicationSIG.DispenseAsWritten != requestDispenseAsWritten)
			{
				return "Medication Dispense as Written does not match refill request";
			}
			// A request for PRN refills is always refused.
			if ("PRN" == XUtil.GetElementValue<String>(xMessage, "//x:MedicationPrescribed/x:Refills/x:Qualifier", ns, string.Empty))
			{
				return "Pharmacy requested PRN refill";
			}
			// Only the exact schedule strings "1" to "5" are checked here. Any other value,
			// including an empty one, skips this switch. A missing refill quantity fails every
			// checked schedule except "1", which fails unconditionally.
			switch (msg.RelVisitMedication.MedicationSIG.ScheduleEPCS)
			{
				case "1":
					return "Schedule I drugs can not be refilled";
				// For schedule 2, only a refill quantity of exactly 0 passes.
				case "2":
					if (!msg.RelVisitMedication.MedicationSIG.RefillQuantityNull.HasValue || msg.RelVisitMedication.MedicationSIG.RefillQuantity > 0)
						return "Refills not allowed on Schedule II drugs";
					break;
				// For schedules 3 to 5, a refill quantity of 0 to 4 passes. For example, 5 fails.
				case "3":
					if (!msg.RelVisitMedication.MedicationSIG.RefillQuantityNull.HasValue || msg.RelVisitMedication.MedicationSIG.RefillQuantity > 4)
						return "Maximum refills of 4 exceeded for Schedule III drug (5 total dispenses allowed)";
					break;
				case "4":
					if (!msg.RelVisitMedication.MedicationSIG.RefillQuantityNull.HasValue || msg.RelVisitMedication.MedicationSIG.RefillQuantity > 4)
						return "Maximum refills of 4 exceeded for Schedule IV drug (5 total dispenses allowed)";
					break;
				case "5":
					if (!msg.RelVisitMedication.MedicationSIG.RefillQuantityNull.HasValue || msg.RelVisitMedication.MedicationSIG.RefillQuantity > 4)
						return "Maximum refills of 4 exceeded for Schedule V drug (5 total dispenses allowed)";
					break;
			}
			if (msg.RelVisitMedication.MedicationSIG.IsControlledDrug)
			{
				string requestControlledScheduleTag;
				requestControlledScheduleTag = XUtil.GetElementValue<String>(xMessage, "//x:MedicationPrescribed/x:DrugCoded/x:DEASchedule", ns, string.Empty);
				// The SIG's schedule tag is converted with ScheduleTag2Code before the comparison.
				// A tag that is present but different is reported before a missing tag.
				if (!string.IsNullOrEmpty(requestControlledScheduleTag) && (requestControlledScheduleTag != MedicationSIG.ScheduleTag2Code(msg.RelVisitMedication.MedicationSIG.ControlledScheduleTag)))
				{
					return "Medication DEA Schedule does not match refill request";
				}
				if (string.IsNullOrEmpty(requestControlledScheduleTag))
				{
					return "Medication DEA Schedule not specified in refill request";
				}
			}
			// The empty string is the success value that CanAccept tests for.
			return string.Empty;
		}

		/// <summary>
		/// Runs the full validation, including the XML parse, each time it is called, and discards
		/// the reason text.
		/// </summary>
		public static bool CanAccept(MessageERxRefillRequest msg)
		{
			String reasonAcceptNotAvaiable;
			reasonAcceptNotAvaiable = ReasonAcceptNotAvailable(msg);
			if (!string.IsNullOrEmpty(reasonAcceptNotAvaiable))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Adds warnings to the text passed by ref, separating them with CRLF when the text is
		/// already non-empty. It stops at the first later discontinued match. Otherwise it adds one
		/// warning naming the latest later match found.
		/// </summary>
		private static void checkForLaterDiscontinue(Guid PatientOriginalNewRXUid, RelPatientMedication _pharmacyRequestedMedication, IEntityObjectList<ViewFindNDC> ndcList, ref String warningText)
		{
			// The uid is used only for this guard. The search below does not depend on it.
			if (PatientOriginalNewRXUid == Guid.Empty)
			{
				//sanity check - never should happen, but just in case...
				return;
			}
			NeoDate furthestDate;
			furthestDate = NeoDate.Null;

			//Get a history of the patient
			RelPatientMedicationFactory factory;
			factory = new RelPatientMedicationFactory(_pharmacyRequestedMedication.Context);
			DynamicQualifier qualifier;
			qualifier = new DynamicQualifier();
			qualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equals, _pharmacyRequestedMedication.PatientUid);
			FetchSpecification fetchpec;
			fetchpec = new FetchSpecification(typeof(RelPatientMedication));
			fetchpec.Qualifier = qualifier.Qualifer;
			// These related objects are requested together with the history, because the loop
			// below reads the SIG, its details and the discontinue reason for each entry.
			fetchpec.Spans = new string[] { "MedicationSIG", "MedicationSIG.SIGDetailMedicationSIG", "MedicationSIG.RelMedicationDiagnosisMedicationSIG", "MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis", "RelVisitMedication", "RelVisitMedication.MedicationSIG", "RelVisitMedication.MedicationSIG.SIGDetailMedicationSIG", "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG", "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis", "ViewPatientMedicationHistoryRelPatientMedication" };
			IEntityObjectList<RelPatientMedication> historyList;
			historyList = factory.Find(fetchpec);
			// Because the list is sorted in ascending order, the discontinued match reported below
			// is the earliest one in ActiveDate order.
			historyList.Sort("ActiveDate", SortDirection.Ascending);

			//Look through that history to find if the requested medication was discontinued more recently that it's own date.
			foreach (RelPatientMedication prm in historyList)
			{
				// Entries with no SIG details, deleted entries, and entries without a positive FDB
				// medication id are never used as matches.
				if (prm == null || prm.MedicationSIG == null)
					continue;

				//Don't automap SIG-only or deleted skeleton medications
				if (prm.MedicationSIG.SIGDetailMedicationSIG == null || prm.MedicationSIG.SIGDetailMedicationSIG.Count < 1)
					continue;
				if (prm.IsDeleted == true)
					continue;
				if (prm.MedicationSIG.FDB_MEDID <= 0)
					continue;

				// && binds tighter than ||, so an entry qualifies if it is strictly later, or if
				// it has the same date and the requested medication was itself discontinued as
				// refilled.
				if ((_pharmacyRequestedMedication.ActiveDate < prm.ActiveDate) || (_pharmacyRequestedMedication.ActiveDate == prm.ActiveDate) && (_pharmacyRequestedMedication.MedicationSIG.DiscontinueReasonUid == SystemGuid.DiscontinueReason_Refilled))
				{
					bool prescriptionDAW;
					prescriptionDAW = prm.MedicationSIG.DispenseAsWritten;
					foreach (ViewFindNDC vfn in ndcList)
					{
						if ((vfn.medid == prm.MedicationSIG.FDB_MEDID) || (vfn.alt_medid == prm.MedicationSIG.FDB_MEDID))
						{
							//Must match DAW when prescription is also DAW
							if (vfn.DispenseAsWritten || !(vfn.DispenseAsWritten | prescriptionDAW))
							{
								// Being discontinued as a refill does not count as a real
								// discontinue. Any other non-empty reason triggers the warning and
								// ends the search.
								if ((prm.MedicationSIG.DiscontinueReasonUid != Guid.Empty) && (prm.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled))
								{
									//We found a later regimen that came after our chosen regimen that had been discontinued; Stop the automapping and issue a warning
									if (warningText != "")
									{
										warningText += "\r\n";
									}
									warningText += "Warning: Pharmacy requested medication being refilled was Discontinued.  Reason: " + prm.MedicationSIG.DiscontinueReason.Name;
									if (!string.IsNullOrEmpty(prm.Notes))
									{
										warningText += " (" + prm.Notes + ")";
									}
									return;
								}
								//We also found a later regimen that wasn't discontinued that we should note here.
								if (furthestDate < prm.ActiveDate)
								{
									furthestDate = prm.ActiveDate;
								}
							}
						}
					}
				}
			}
			if (furthestDate != NeoDate.Null)
			{
				if (warningText != "")
				{
					warningText += "\r\n";
				}
				// Produces text such as "Warning: Pharmacy requested medication for an older date
				// (<requested date>). A later prescription for the medication was found (<latest
				// date>)."
				warningText += "Warning: Pharmacy requested medication for an older date (" + _pharmacyRequestedMedication.ActiveDate.ToShortDateString() + ").   A later prescription for the medication was found (" + furthestDate.ToShortDateString() + ").";
			}
		}

		/// <summary>
		/// Find out if the selected medication, despite matching the same DAW, were for different NDC leading to option to switch to other medication.
		/// </summary>
		/// <param name="_pharmacyRequestedMedication">The medication the user selected.</param>
		/// <param name="ndcString">The NDC to look for.</param>
		/// <returns>The first later matching patient medication, or Guid.Empty.</returns>
		private static Guid automapMedicationNDCConflict(RelPatientMedication _pharmacyRequestedMedication, string ndcString)
		{
			// The lookup runs in a child context named "CheckNDC". The using block disposes it
			// even when the method returns from inside the loop.
			using (ObjectContext context = ObjectContextFactory.CreateChildContext(_pharmacyRequestedMedication.Context, "CheckNDC"))
			{
				//Get a history of the patient
				RelPatientMedicationFactory factory = new RelPatientMedicationFactory(context);
				// The stored fetch "LoadViewFindNDC" receives the NDC text, the requested FDB
				// medication id and the patient id as named parameters.
				IEntityObjectList<RelPatientMedication> historyList = factory.FetchEntityList("LoadViewFindNDC", new object[] { "@ndc", ndcString, "@medid", _pharmacyRequestedMedication.MedicationSIG.FDB_MEDID, "@patientuid", _pharmacyRequestedMedication.PatientUid });
				historyList.Sort("ActiveDate", SortDirection.Ascending);

				//Look through that history for a medication dated later than the requested one.
				foreach (RelPatientMedication prm in historyList)
				{
					// Because the list is sorted in ascending order, the result is the earliest
					// entry that is strictly later than the requested one. Entries with the same
					// date do not count.
					if (prm.ActiveDate > _pharmacyRequestedMedication.ActiveDate)
					{
						return prm.RelPatientMedicationUid;
					}
				}
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Returns Guid.Empty when the message has no outbound order info, when that order's visit
		/// medication id is DB-null, or when no patient medication for this patient links to it.
		/// </summary>
		private static Guid findOriginalNewRX(MessageERxRefillRequest msg, Guid patientGuid)
		{
			Guid OriginalNewRX;
			OriginalNewRX = Guid.Empty;
			eRxOutbound rxOrderInfo;
			rxOrderInfo = msg.getRxOrderInfo();
			if ((rxOrderInfo != null) && !rxOrderInfo.IsDBNullValue("RelVisitMedicationUid"))
			{
				RelPatientMedicationFactory factory;
				factory = new RelPatientMedicationFactory(msg.Context);
				DynamicQualifier qualifier;
				qualifier = new DynamicQualifier();
				qualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equals, patientGuid);
				qualifier.AppendCondition("RelVisitMedicationUid", DynamicQualifier.ComparisonType.Equals, rxOrderInfo.RelVisitMedicationUid);
				FetchSpecification fetchpec;
				fetchpec = new FetchSpecification(typeof(RelPatientMedication));
				fetchpec.Qualifier = qualifier.Qualifer;
				RelPatientMedication OriginalNewRXMedication;
				OriginalNewRXMedication = factory.FindFirst(fetchpec);
				if (OriginalNewRXMedication != null)
				{
					OriginalNewRX = OriginalNewRXMedication.RelPatientMedicationUid;
				}
			}
			return OriginalNewRX;
		}

		/// <summary>
		/// Returns the matching entry with the greatest ActiveDate, or null if none matches. A date
		/// only replaces the current best when it is strictly later, so on a tie the entry seen
		/// first is kept. The isObsolete flag describes the NDC row that matched the returned
		/// entry, and it is false when the result is null.
		/// </summary>
		private static RelPatientMedication automapMedicationNDCDetail(IEntityObjectList<RelPatientMedication> historyList, IEntityObjectList<ViewFindNDC> ndcList, bool limitToVisitItems, out bool isObsolete)
		{
			isObsolete = false;
			RelPatientMedication result;
			result = null;
			NeoDate latestDate;
			latestDate = NeoDate.Null;
			//Look through that history to find the best match
			foreach (RelPatientMedication prm in historyList)
			{
				if (prm == null || prm.MedicationSIG == null)
					continue;

				//Don't automap SIG-only or deleted skeleton medications
				if (prm.MedicationSIG.SIGDetailMedicationSIG == null || prm.MedicationSIG.SIGDetailMedicationSIG.Count < 1)
					continue;
				if (prm.IsDeleted == true)
					continue;
				if (prm.MedicationSIG.FDB_MEDID <= 0)
					continue;

				// When limitToVisitItems is true, entries without a visit medication id are
				// skipped.
				if (!limitToVisitItems || (prm.RelVisitMedicationUid != Guid.Empty)) //When limited, only Visit medications are considered
				{
					//Find the most recent date medication.  ActiveDate excludes OnHold dates.
					if (latestDate < prm.ActiveDate)
					{
						bool prescriptionDAW;
						prescriptionDAW = prm.MedicationSIG.DispenseAsWritten;
						foreach (ViewFindNDC vfn in ndcList)
						{
							if ((vfn.medid == prm.MedicationSIG.FDB_MEDID) || (vfn.alt_medid == prm.MedicationSIG.FDB_MEDID))
							{
								//Must match DAW when prescription is also DAW
								if (vfn.DispenseAsWritten || !(vfn.DispenseAsWritten | prescriptionDAW))
								{
									// A row counts as obsolete when its status code is anything
									// other than "0" or when it has an obsolete date.
									isObsolete = (vfn.StatusCode != "0") || !String.IsNullOrEmpty(vfn.ObsoleteDate);
									latestDate = prm.ActiveDate;
									result = prm;
									// Only the first matching NDC row for an entry is used, so the
									// obsolete flag comes from that row.
									break;
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
