/*
 * Supplies default diagnoses for a visit's medications and decides how pharmacy notes are treated.
 * Both default-diagnosis methods call "LoadMedicationDefaultDx" through NameValuePairFactory,
 * split each returned value into a semicolon-separated record (medication id, code, source entity
 * type, entity uid, display order), look the uid up in the named entity type and keep at most four
 * results per medication. GetDefaultMedicationDiagnosis returns DTOs keyed by visit-medication
 * uid, and SetDefaultMedicationDiagnosis turns such a DTO list into new RelMedicationDiagnosis
 * objects on a medication SIG. The two note methods read regex patterns from the Surescripts
 * NotesFree product parameter XML and report whether a note fully matches one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Web;
using Neo.Core.Qualifiers;
using System.Text.RegularExpressions;
using AppService.Core.Models;
using AppService.Core.Models.Medication;
using AppService.Core.Models.Patients;
using Neo.Framework;
using Newtonsoft.Json;
using System.Xml.Linq;
using System.Xml.XPath;


namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeService : IPrescribeService
	{
		/// <summary>
		/// provides default diagnosis based on rel med diagnosis
		/// </summary>
		/// <param name="visit"></param>
		/// <param name="medidIn"></param>
		/// <returns></returns>
		public List<PatientProblemDiagnosisDto> GetDefaultPatientProblemDiagnosis(Visit visit, int medidIn)
		{
			List<PatientProblemDiagnosisDto> ppList = new List<PatientProblemDiagnosisDto>();

			// A null visit yields an empty list rather than an exception.
			if (visit == null) return ppList;

			NameValuePairFactory nvpf = new NameValuePairFactory(visit.Context);
			// The provider passed is the rendering provider unless its uid is Guid.Empty, in which
			// case the visit's own provider is used; only the single requested medication id is
			// sent and no cached diagnoses.
			IEntityObjectList<NameValuePair> nvpList = nvpf.FetchEntityList(
				"LoadMedicationDefaultDx",
				"@ProviderUid", visit.RenderingProviderUid != Guid.Empty ? visit.RenderingProviderUid : visit.ProviderUid,
				"@PatientUid", visit.PatientUid,
				"@VisitUid", visit.VisitUid,
				"@meds", medidIn,
				"@cacheDx", null);

			foreach (NameValuePair nvp in nvpList)
			{
				// A value such as "123;X;RelMedicationDiagnosis;<guid>;2" gives medId 123 and type
				// "RelMedicationDiagnosis"; fewer than five fields throws
				// IndexOutOfRangeException, and a non-numeric id or bad uid throws
				// FormatException.
				string[] vals = nvp.Value.Split(';');
				int medId = Int32.Parse(vals[0]);
				string diagnosisCode = vals[1];
				string entityType = vals[2];
				Guid entityUid = Guid.Parse(vals[3]);
				int displayOrder = Int32.Parse(vals[4]);

				// Records for other medications are ignored, and once four entries exist every
				// later record is skipped even though the loop keeps running.
				if (medidIn == medId && ppList.Count() < 4)
				{
					PatientProblemDiagnosisHistory ppdnew = null;

					if (entityType == "RelMedicationDiagnosis")
					{
						// A uid that no longer resolves skips just this record.
						RelMedicationDiagnosis rmd = (new RelMedicationDiagnosisFactory(visit.Context).FindObject(entityUid));
						if (rmd == null)
							continue;

						// Candidates are the patient's current, non-problem history rows, sorted
						// newest ActiveDate first, so the loop below picks the most recent active
						// row whose Code10 and Code9 both equal the diagnosis codes.
						IEntityObjectList<PatientProblemDiagnosisHistory> ppdnewlist = new PatientProblemDiagnosisHistoryFactory(visit.Context)
							.Find("IsCurrentHistoryRow = {0} and IsPatientProblem = {1} and PatientUid = {2}", true, false, visit.PatientUid);
						ppdnewlist.Sort("ActiveDate", SortDirection.Descending);

						foreach (PatientProblemDiagnosisHistory ppdcur in ppdnewlist)
						{
							if (ppdcur.IsActive == true
								&& ppdcur.Code10 == rmd.Code10
								&& ppdcur.Code9 == rmd.Code9)
							{
								ppdnew = ppdcur;
								break;
							}
						}
					}
					else if (entityType == "VisitDiagnosis")
					{
						VisitDiagnosis rmd = (new VisitDiagnosisFactory(visit.Context).FindObject(entityUid));
						if (rmd == null)
							continue;

						IEntityObjectList<PatientProblemDiagnosisHistory> ppdnewlist = new PatientProblemDiagnosisHistoryFactory(visit.Context)
							.Find("IsCurrentHistoryRow = {0} and IsPatientProblem = {1} and PatientUid = {2}", true, false, visit.PatientUid);
						ppdnewlist.Sort("ActiveDate", SortDirection.Descending);

						foreach (PatientProblemDiagnosisHistory ppdcur in ppdnewlist)
						{
							if (ppdcur.IsActive == true
								&& ppdcur.Code10 == rmd.Code10
								&& ppdcur.Code9 == rmd.Code9)
							{
								ppdnew = ppdcur;
								break;
							}
						}
					}
					else if (entityType == "PatientProblemDiagnosisHistory")
					{
						// Unlike the branches above, this uid is used directly, with no IsActive
						// or code check.
						ppdnew = new PatientProblemDiagnosisHistoryFactory(visit.Context).FindObject(entityUid);
					}

					if (ppdnew != null)
					{
						// DisplayOrder is the entry's position in the result (1 to 4), not the
						// record's own order value; a missing OnsetTimeFrame gives Guid.Empty and
						// empty strings.
						var nvp1 = new PatientProblemDiagnosisDto
						{
							Uid = ppdnew.PatientProblemDiagnosisHistoryUid,

							Icd9Code = ppdnew.Code9,
							Icd10Code = ppdnew.Code10,
							Description = ppdnew.CodeDescription,
							Name = ppdnew.Name,
							DisplayOrder = ppList.Count() + 1,
							ItemId = ppdnew.DiseaseUid,
							IsProblem = ppdnew.IsPatientProblem,

							Duration = ppdnew.OnsetTimeFrame == null ? null : ppdnew.OnsetTimeFrame.Value,
							OnsetTimeFrameId = ppdnew.OnsetTimeFrame == null ? Guid.Empty : ppdnew.OnsetTimeFrame.TimeFrameUid,
							OnsetTimeFrameValue = ppdnew.OnsetTimeFrame == null ? string.Empty : ppdnew.OnsetTimeFrame.Value,
							OnsetTimeFrameAnswer = ppdnew.OnsetTimeFrame == null ? string.Empty : ppdnew.OnsetTimeFrame.Answer,
							OnsetTimeFrameDate = ppdnew.OnsetTimeFrame == null ? string.Empty : (ppdnew.OnsetTimeFrame.FuzzyDate == null ? string.Empty : ppdnew.OnsetTimeFrame.FuzzyDate.ToString()),
							Notes = ppdnew.Notes,
							Date = ppdnew.ActiveDate.DateTime,
							IsActive = ppdnew.IsActive,

							VisitId = ppdnew.VisitUid
						};

						ppList.Add(nvp1);
					}
				}
			}

			return ppList;
		}

		public Dictionary<Guid, List<PrescriptionDiagnosisDto>> GetDefaultMedicationDiagnosis(Visit visit, bool debugStep = false)
		{
			Dictionary<Guid, List<PrescriptionDiagnosisDto>> medDx = new Dictionary<Guid, List<PrescriptionDiagnosisDto>>();
			
			var medid = new List<int>();
			StringBuilder cachedDiagnosis = new StringBuilder();

			if (visit == null)
				return medDx;

			List<RelVisitMedication> rvmNew = new List<RelVisitMedication>();
			RelVisitMedicationFactory rpf = new RelVisitMedicationFactory(visit.Context);
			FetchSpecification fsRvm = new FetchSpecification(typeof(RelVisitMedication));
			DynamicQualifier dqRvm = new DynamicQualifier();
			dqRvm.AppendCondition("VisitUid", DynamicQualifier.ComparisonType.equals, visit.VisitUid);
			fsRvm.Qualifier = dqRvm.Qualifer;
			fsRvm.Spans = new[]
			{
				"MedicationSIG",
				"MedicationSIG.SIGDetailMedicationSIG",
				"MedicationSIG.RelMedicationDiagnosisMedicationSIG",
				"MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis"
			};

			// The spans load each SIG with its details and diagnoses in the same fetch, so the
			// loop below can read them.
			foreach (RelVisitMedication rvm in rpf.Find(fsRvm))
			{
				// Medications with no diagnoses are the ones that get defaults, and their MEDIDs
				// are collected once each; medications that already have diagnoses only contribute
				// when their row is newly added.
				if (rvm.MedicationSIG.RelMedicationDiagnosisMedicationSIG.Count == 0)
				{
					rvmNew.Add(rvm);
					if (medid.Contains(rvm.MedicationSIG.FDB_MEDID) == false)
						medid.Add(rvm.MedicationSIG.FDB_MEDID);
				}
				else if (rvm.RowState == System.Data.DataRowState.Added)
				{
					foreach (RelMedicationDiagnosis rmd in rvm.MedicationSIG.RelMedicationDiagnosisMedicationSIG)
					{
						if (rmd.Inactive == false
							&& rmd.IsDelete == false
							&& string.IsNullOrEmpty(rmd.Code10) == false)
						{
							// Each active, non-deleted diagnosis with an ICD-10 code becomes a
							// seven-field ";" record (MEDID, Code10, diagnosis uid, display order,
							// modified date, SIG uid, SIG modified date), and records are joined
							// with "|".
							cachedDiagnosis.Append((cachedDiagnosis.Length > 0 ? "|" : "")
								+ rmd.MedicationSIG.FDB_MEDID + ";"
								+ rmd.Code10 + ";"
								+ rmd.RelMedicationDiagnosisUid + ";"
								+ rmd.DisplayOrder + ";"
								+ rmd.LastModifiedDate + ";"
								+ rmd.MedicationSIGUid + ";"
								+ rmd.MedicationSIG.LastModifiedDate
								);
						}
					}
				}
			}

			// When every medication already has diagnoses there is nothing to default, so no query
			// is made.
			if (medid.Count == 0)
				return medDx;

			NameValuePairFactory nvpf = new NameValuePairFactory(visit.Context);
			// The ids are joined with ";", e.g. MEDIDs 101 and 205 give "101;205"; an empty cache
			// string is sent as null.
			IEntityObjectList<NameValuePair> nvpList = nvpf.FetchEntityList(
				"LoadMedicationDefaultDx",
				"@ProviderUid", visit.RenderingProviderUid != Guid.Empty ? visit.RenderingProviderUid : visit.ProviderUid,
				"@PatientUid", visit.PatientUid,
				"@VisitUid", visit.VisitUid,
				"@meds", String.Join(";", medid.ToArray()),
				"@cacheDx", cachedDiagnosis.Length > 0 ? cachedDiagnosis.ToString() : null);
			
			// Records are matched by MEDID, so two visit medications with the same MEDID receive
			// the same defaults.
			foreach (RelVisitMedication rvm in rvmNew)
			{
				foreach (NameValuePair nvp in nvpList)
				{
					string[] vals = nvp.Value.Split(';');
					int medId = Int32.Parse(vals[0]);
					string diagnosisCode = vals[1];
					string entityType = vals[2];
					Guid entityUid = Guid.Parse(vals[3]);
					int displayOrder = Int32.Parse(vals[4]);

					if (rvm.MedicationSIG.FDB_MEDID == medId)
					{
						// The key is added on the first matching record, before any lookup, so a
						// medication can map to an empty list when every uid fails to resolve.
						if (medDx.ContainsKey(rvm.RelVisitMedicationUid) == false)
						{
							medDx.Add(rvm.RelVisitMedicationUid, new List<PrescriptionDiagnosisDto>());
						}

						// add only four dx.
						if (medDx[rvm.RelVisitMedicationUid].Count() < 4)
						{
							PrescriptionDiagnosisDto ppdnew = null;

							// Inside this switch, continue moves to the next record of the inner
							// loop and so skips the Add below; unknown entity types are dropped
							// the same way.
							switch (entityType)
							{
								case "RelMedicationDiagnosis":
									RelMedicationDiagnosis rmd = (new RelMedicationDiagnosisFactory(visit.Context).FindObject(entityUid));
									if (rmd == null)
										continue;

									// Each DTO gets a fresh Id; with debugStep the record's own
									// display order is kept, otherwise the running position is
									// used, so the third entry kept gets 3.
									ppdnew = new PrescriptionDiagnosisDto
									{
										Id = Guid.NewGuid(),
										DiagnosisId = null,
										Icd9Code = rmd.Code9,
										Icd10Code = rmd.Code10,
										Description = rmd.CodeDescription,
										DisplayOrder = debugStep
											? displayOrder
											: medDx[rvm.RelVisitMedicationUid].Count() + 1
									};
									break;

								case "VisitDiagnosis":
									VisitDiagnosis rmdv = (new VisitDiagnosisFactory(visit.Context).FindObject(entityUid));
									if (rmdv == null)
										continue;

									ppdnew = new PrescriptionDiagnosisDto
									{
										Id = Guid.NewGuid(),
										DiagnosisId = null,
										Icd9Code = rmdv.Code9,
										Icd10Code = rmdv.Code10,
										Description = rmdv.CodeDescription,
										DisplayOrder = debugStep
											? displayOrder
											: medDx[rvm.RelVisitMedicationUid].Count() + 1
									};
									break;

								case "PatientProblemDiagnosisHistory":
									PatientProblemDiagnosisHistory pdn = (new PatientProblemDiagnosisHistoryFactory(visit.Context).FindObject(entityUid));
									if (pdn == null)
										continue;

									ppdnew = new PrescriptionDiagnosisDto
									{
										Id = Guid.NewGuid(),
										DiagnosisId = null,
										Icd9Code = pdn.Code9,
										Icd10Code = pdn.Code10,
										Description = pdn.CodeDescription,
										DisplayOrder = debugStep
											? displayOrder
											: medDx[rvm.RelVisitMedicationUid].Count() + 1
									};
									break;

								default:
									continue;
							}

							medDx[rvm.RelVisitMedicationUid].Add(ppdnew);
						}
					}
				}
			}

			return medDx;
		}

		/// <summary>
		/// Creates one RelMedicationDiagnosis per DTO in the medication's context, attached to its
		/// SIG, reusing the DTO Id unless it is Guid.Empty; it does not check for existing
		/// diagnoses or limit the count.
		/// </summary>
		public void SetDefaultMedicationDiagnosis(
			RelVisitMedication rvm,
			List<PrescriptionDiagnosisDto> ppdList)
		{
			if (rvm == null)
				return;

			if (ppdList == null)
				return;

			if (ppdList.Count == 0)
				return;

			foreach (var prescriptionDiagnosisDto in ppdList)
			{
				RelMedicationDiagnosis rmd = new RelMedicationDiagnosisFactory(rvm.Context).CreateObject(
					prescriptionDiagnosisDto.Id != Guid.Empty ? prescriptionDiagnosisDto.Id : Guid.NewGuid());
				rmd.MedicationSIGUid = rvm.MedicationSIGUid;
				rmd.Code9 = prescriptionDiagnosisDto.Icd9Code;
				rmd.Code10 = prescriptionDiagnosisDto.Icd10Code;
				rmd.CodeDescription = prescriptionDiagnosisDto.Description;
				rmd.DisplayOrder = prescriptionDiagnosisDto.DisplayOrder;
			}
		}

		#region |   Notes Free Exclusion   |
		/// <summary>
		/// Returns true only when the note fully matches an Exclusion pattern; a null context,
		/// empty note, missing parameter or empty XML all give false, while malformed XML makes
		/// XDocument.Parse throw.
		/// </summary>
		public bool NotesFreeExclusion(ObjectContext oc, string pharmacyNote)
		{
			if (oc == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(pharmacyNote))
			{
				return false;
			}

			ListProductParameter listOfProductParameter_NotesFree = new ListProductParameterFactory(oc).FindObject(SystemGuid.ProductParameter_SurescriptsNotesFree);
			if (listOfProductParameter_NotesFree == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(listOfProductParameter_NotesFree.XMLValue))
			{
				return false;
			}

			XDocument productParameterXDocument = XDocument.Parse(listOfProductParameter_NotesFree.XMLValue);

			foreach (XElement productParameter in productParameterXDocument.XPathSelectElements("/NotesFree/Exclusions/Exclusion"))
			{
				// Each element's text is used as a raw regex anchored at both ends and matched
				// case-insensitively; an invalid pattern throws. A pattern starting with ".*" adds
				// Multiline so ^ and $ also match at line breaks, letting "^.*refill$" match the
				// second line of "Call\nno refill", which would otherwise fail because . does not
				// cross a newline.
				Regex regex = new Regex("^" + productParameter.Value + "$", (productParameter.Value.StartsWith(".*") == true) ? RegexOptions.IgnoreCase | RegexOptions.Multiline : RegexOptions.IgnoreCase);
				if (regex.IsMatch(pharmacyNote))
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		#region |   Notes Free Move Inclusion   |
		/// <summary>
		/// Same checks and sources as NotesFreeExclusion, but tests the MoveToInstruction patterns.
		/// </summary>
		public bool NotesMoveInclusion(ObjectContext oc, string pharmacyNote)
		{
			if (oc == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(pharmacyNote))
			{
				return false;
			}

			ListProductParameter listOfProductParameter_NotesFree = new ListProductParameterFactory(oc).FindObject(SystemGuid.ProductParameter_SurescriptsNotesFree);
			if (listOfProductParameter_NotesFree == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(listOfProductParameter_NotesFree.XMLValue))
			{
				return false;
			}

			XDocument productParameterXDocument = XDocument.Parse(listOfProductParameter_NotesFree.XMLValue);

			foreach (XElement productParameter in productParameterXDocument.XPathSelectElements("/NotesFree/MoveToInstructions/MoveToInstruction"))
			{
				// Without Multiline, a note containing a line break matches only if the pattern
				// itself can match the newline.
				Regex regex = new Regex("^" + productParameter.Value + "$", RegexOptions.IgnoreCase);
				if (regex.IsMatch(pharmacyNote))
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		#region Class Private Members

		/// <summary>
		/// Matches any single character outside the printable ASCII range from space to tilde.
		/// </summary>
		private static Regex _regex = new Regex("[^ -~]", RegexOptions.Compiled);

		#endregion

		#region RxFill

		/// <summary>
		/// Carries one observation value with its date and values held as strings.
		/// </summary>
		public class PrescribeServiceObservationValueDto
		{
			public Guid ObservationValueUid;
			public Guid ObservationItemUid;
			public string PerformDate;
			public string Name;
			public string MetricValue1;
			public string EnglishValue1;
		}

		#endregion
	}


}
