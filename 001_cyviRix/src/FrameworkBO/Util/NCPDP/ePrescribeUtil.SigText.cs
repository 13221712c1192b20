/*
 * Builds and checks the sig (prescription direction) data used for ePrescribing.
 * SigFromRxMedication assembles a SigwriterResultsDto from a patient medication, an RxMedication
 * and an optional drug/sig search row, resolving a unit of measure through up to three lookups and
 * computing a stop date. CalculateDirections and CalculateSigText turn such a DTO into text by
 * passing its instruction pieces to SIGDetail; the second also appends dates, quantity and unit
 * for change requests. ValidateDRU checks a DTO for lengths, quantity and controlled-substance
 * refill limits, reusing CalculateDirections, and returns the failures as messages.
 */
using System;
using System.Collections.Generic;

using AppService.Core.Models;
using AppService.Core.Models.Common;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Medication;
using AppService.Core.Models.Patients;
using AppService.Frameworks.Core.Extensions;

using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Rx;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;

using Neo;
using Neo.Core;

using RoleDto = AppService.Core.Models.Users.RoleDto;
using NeoUtil = Neo.Core.Util.NeoUtil;

namespace FrameworkBO.Util.NCPDP
{
	public partial class ePrescribeUtil
	{
		/// <summary>
		/// Values read from rxMedication win over the search row through ??, as with Description,
		/// Ndc and Strength. vsd may be null, which leaves drug fields null, MedId and Rmid 0 and
		/// DrugId Guid.Empty. rpm and rpm.MedicationSIG are dereferenced without checks, so both
		/// must be present.
		/// </summary>
		public static SigwriterResultsDto SigFromRxMedication(RelPatientMedication rpm, RxMedication rxMedication, ViewSearchDrugsAndSigs vsd,
			Provider provider, ListPharmacy pharmacy, PatienteRxEligibility pex,
			Guid relVisitMedicationUid, short? refillQuantity)
		{
			// The unit of measure is resolved in order: from rxMedication, then the search row's
			// stored unit id, then a lookup by dose form and MedId. Each later step runs only
			// while the unit is still null.
			ListSIGQuantityUnitOfMeasure sigQuantityUnitOfMeasure = rxMedication.GetSIGQuantityUnitOfMeasure(rpm.Context);
			// This fallback runs only when the search row carries a non-empty unit id.
			if (sigQuantityUnitOfMeasure == null && vsd != null && vsd.SigQuantityUnitOfMeasureUid != Guid.Empty)
			{
				sigQuantityUnitOfMeasure = new ListSIGQuantityUnitOfMeasureFactory(rpm.Context).FindObject(vsd.SigQuantityUnitOfMeasureUid);
			}

			// This is the last fallback. The two ref values are required by the lookup call but
			// are not read afterwards.
			if (sigQuantityUnitOfMeasure == null && vsd != null)
			{
				int drugQuantityDefaultErrorLevel = 0;
				Guid directionalAgentId = Guid.Empty;
				Guid unitUid = MedicationSIG.FindSIGQuantityUnitOfMeasure(rpm.Context, vsd.DoseForm, vsd.MedId, ref drugQuantityDefaultErrorLevel, ref directionalAgentId);
				// Guid.Empty means no unit was found, which leaves both UnitOfMeasureId and
				// UnitOfMeasure null on the result.
				if (unitUid != Guid.Empty)
				{
					sigQuantityUnitOfMeasure = new ListSIGQuantityUnitOfMeasureFactory(rpm.Context).FindObject(unitUid);
				}
			}


			// The service is used here only to compute the stop date.
			ISigwriterService sigwriterService = new SigwriterService(new ChangeRxDelegateSecurityService());
			SigwriterResultsDto dto = null;

			// StopDate is null when days supply is missing or when both refill sources are null.
			// Otherwise the refill count comes from rxMedication, then the parameter, and is
			// passed with days supply to CalculateSigEndDate, e.g. (start, 2, 30).
			// OverallStartDate must have a value in that branch, or .Value throws. RefillQuantity
			// uses the same rxMedication-then-parameter order.
			SigwriterResultsDto newSigDto = new SigwriterResultsDto
			{
				AuthorCode = rxMedication.PriorAuthorizationNumber,
				DispenseAsWritten = rxMedication.GetDispenseAsWritten(),
				Drug = new DrugDto
				{
					AKAIndicator = ViewFindDispensable.AKAIndicator(vsd?.DrugTypeDesc),
					Class = vsd?.ClassDescription,
					ClassId = vsd?.ClassIDNull,
					Description = rxMedication.GetDrugDescription() ?? vsd?.DescDisplay,
					DrugId = vsd?.DispensableUid ?? Guid.Empty,
					DrugTypeDescription = vsd?.DrugTypeDesc,
					EPrescribeIndicator = ViewFindDispensable.EPrescribeIndicator(vsd?.DrugTypeDesc),
					FederalDeaClassCode = vsd?.FederalDEAClassCode,
					GcnSeqNo = vsd?.GCNSeqNoNull,
					GenericDescDisplay = vsd?.GenericDescDisplay,
					GenericDrugId = vsd?.GenericDispensableUid,
					GenericDrugName = vsd?.GenericDrugName,
					GenericMedId = vsd?.GenericId,
					GenericMnId = vsd?.GenericMnIdNull,
					GenericNdc = vsd?.GenericNdc,
					GenericRmid = vsd?.GenericRmIdNull,
					GenericRxNormCode = vsd?.GenericRxNormCode,
					GenericRxNormQualifier = vsd?.GenericRxNormQualifier,
					Hicl = vsd?.HiclNull,
					IsMaintenanceDrug = rpm.MedicationSIG.IsMaintenanceDrug,
					MedId = vsd?.MedId ?? 0,
					MnId = vsd?.MnIdNull,
					Name = vsd?.DrugName,
					Ndc = rxMedication.GetNDC() ?? vsd?.Ndc,
					RequiresConsent = false,
					Rmid = vsd?.RmId ?? 0,
					RouteDescription = vsd?.Route,
					RxConsentFormattingTemplateName = null,
					RxNormCode = vsd?.RxNormCode,
					RxNormQualifier = vsd?.RxNormQualifier,
					Strength = rxMedication.GetStrength() ?? vsd?.Strength,
					StrengthUnits = rxMedication.GetStrengthUnits() ?? vsd?.StrengthUnits,
					UnitId = null,
					UnitName = null,
					UnitOfMeasureId = sigQuantityUnitOfMeasure?.SIGQuantityUnitOfMeasureUid,
					IsInactiveOrObsolete = vsd?.IsInactiveOrObsolete ?? false
				},

				Instruction = dto?.Instruction ?? new SigwriterResultsDto.InstructionDto
				{
					Days = rxMedication.GetDaysSupply(),
					DosageQuantity = null,
					DosageUnit = null,
					EndText = null,
					Frequency = null,
					InternalNote = null,
					PharmacyInstructions = rxMedication.GetComment(),
					PostDosageQuantityText = null,
					PostDosageUnitText = null,
					PostFrequencyText = null,
					PostPrnText = null,
					PostRouteText = null,
					StartDate = (DateTime?)rpm.MedicationSIG.OverallStartDate,
					StartText = rxMedication.GetDirections(),
					StopDate =
						rxMedication.GetRefillQuantity() == null && refillQuantity == null || rxMedication.GetDaysSupply() == null
							? (DateTime?)null
							: sigwriterService.CalculateSigEndDate(rpm.MedicationSIG.OverallStartDate.Value,
								((rxMedication.GetRefillQuantity() ?? refillQuantity) ?? (short) 1), (short) rxMedication.GetDaysSupply()),
					TotalQuantity = rxMedication.GetQuantity()
				},

				IsMaintenanclanleRiation = rpm.MedicationSIG.IsMaintenanceDrug,
				IsPrn = dto?.IsPrn ?? false,
				PatienteRxEligibility = pex?.Map<PatienteRxElgibilityDto>(),
				Pharmacy = pharmacy?.Map<PharmacyDto>(),
				Prescriber = provider?.Map<ProviderDto>(),
				PrnReason = dto?.PrnReason,
				RefillQuantity = rxMedication.GetRefillQuantity() ?? refillQuantity,
				RelVisitMedicationId = relVisitMedicationUid,
				Route = dto?.Route,
				UnitOfMeasure = sigQuantityUnitOfMeasure?.Map<UnitOfMeasureDto>(),
				Problems = ProblemsFromMedicationRequested(rpm, rxMedication)
			};

			// The DTO is only built here; nothing is persisted, and callers feed it to the text
			// and validation methods below.
			return newSigDto;
		}

		/// <summary>
		/// Returns the sig directions from the DTO
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		public static string CalculateDirections(SigwriterResultsDto dto)
		{
			// dto and dto.Instruction must be non-null. Unlike CalculateSigText, there is no null
			// guard here.
			string directions = dto.Instruction.StartText;

			string postDosageQuantityTextString = dto.Instruction.PostDosageQuantityText;
			string postDosageUnitTextString = dto.Instruction.PostDosageUnitText;
			string postRouteTextString = dto.Instruction.PostRouteText;
			string postFrequencyTextString = dto.Instruction.PostFrequencyText;
			string postPrnTextString = dto.Instruction.PostPrnText;
			string endTextString = dto.Instruction.EndText;

			string dosageQuantityString = dto.Instruction.DosageQuantity;
			// For unit, route and frequency, patient-facing wording is preferred over Name. A
			// missing object becomes an empty string, but a present object with both values null
			// passes null.
			string dosageUnitString = dto.Instruction.DosageUnit == null ? string.Empty : dto.Instruction.DosageUnit.PatientInstructions ?? dto.Instruction.DosageUnit.Name;
			string routeDescriptionString = dto.Route == null ? string.Empty : dto.Route.PatientInstructions ?? dto.Route.Name;
			string frequencyText = dto.Instruction.Frequency == null ? string.Empty : dto.Instruction.Frequency.PatientInstructions ?? dto.Instruction.Frequency.Name;
			// The detailed form is required by the call but discarded; only the main directions
			// are returned, with whitespace compacted. ValidateDRU measures this result against
			// its 140-character limit.
			string detailedDirections;
			return SIGDetail.CompactWhitespaces(SIGDetail.CalculateDirections
			(
				 startText:directions,
				 postDosageQuantityText:postDosageQuantityTextString,
				 postDosageUnitText:postDosageUnitTextString,
				 postRouteText:postRouteTextString,
				 postFrequencyText:postFrequencyTextString,
				 postPrnText:postPrnTextString,
				 endText:endTextString,
				 dosageQuantity:dosageQuantityString,
				 dosageUnit:dosageUnitString,
				 route:routeDescriptionString,
				 frequency:frequencyText,
				 dosageFormDescription:null,
				 isPrn:dto.IsPrn,
				 prnReason: dto.PrnReason == null ? string.Empty : dto.PrnReason.Name,
				 detailedDirections:out detailedDirections
			));
		}

		/// <summary>
		/// Calculates the sig text from the DTO for preview panel
		/// </summary>
		/// <param name="dto"></param>
		/// <param name="prescribeType"></param>
		/// <returns></returns>
		public static string CalculateSigText(SigwriterResultsDto dto, ePrescribeType prescribeType)
		{
			// Only a null DTO is guarded; Instruction and Drug are dereferenced below without
			// checks.
			if (dto == null)
			{
				return string.Empty;
			}

			string startText = dto.Instruction.StartText;

			string postDosageQuantityTextString = dto.Instruction.PostDosageQuantityText;
			string postDosageUnitTextString = dto.Instruction.PostDosageUnitText;
			string postRouteTextString = dto.Instruction.PostRouteText;
			string postFrequencyTextString = dto.Instruction.PostFrequencyText;
			string postPrnTextString = dto.Instruction.PostPrnText;
			string endTextString = dto.Instruction.EndText;
			// The semicolon is appended even when Description is null, giving just ";".
			string drugDescriptionString = dto.Drug.Description + ";";

			string dosageQuantityString = dto.Instruction.DosageQuantity;
			string dosageUnitString = dto.Instruction.DosageUnit == null ? string.Empty : dto.Instruction.DosageUnit.PatientInstructions ?? dto.Instruction.DosageUnit.Name;
			string routeDescriptionString = dto.Route == null ? string.Empty : dto.Route.PatientInstructions ?? dto.Route.Name;
			string frequencyText = dto.Instruction.Frequency == null ? string.Empty : dto.Instruction.Frequency.PatientInstructions ?? dto.Instruction.Frequency.Name;
			string medicationRecord;
			string patientMedicationRecord;
			string patientRecord;
			string pharmacyRecord;

			// Four records are produced, but only patientMedicationRecord is used. The dosage form
			// argument is passed as null, the same as in CalculateDirections.
			SIGDetail.CalculateDerivedFields
			(
				startText,
				postDosageQuantityTextString,
				postDosageUnitTextString,
				postRouteTextString,
				postFrequencyTextString,
				postPrnTextString,
				endTextString,
				drugDescriptionString,
				dosageQuantityString,
				dosageUnitString,
				routeDescriptionString,
				frequencyText,
				null,
				dto.IsPrn,
				dto.PrnReason == null ? string.Empty : dto.PrnReason.Name,
				dto.Instruction.Days,
				dto.RefillQuantity,
				out medicationRecord,
				out patientMedicationRecord,
				out patientRecord,
				out pharmacyRecord
			);

			// The separator is added only to a non-empty record, so an empty record does not start
			// with ";".
			if (!string.IsNullOrEmpty(patientMedicationRecord))
			{
				patientMedicationRecord += ";";
			}

			// Change requests get extra fields, e.g. with no dates, quantity or unit: "<record>;
			// [? - ?] Qty: ; UOM: ;". Other prescribe types return the record alone.
			if (prescribeType == ePrescribeType.ChangeRx)
			{
				patientMedicationRecord = patientMedicationRecord + " " + GetStartStopDatesForSigText(dto) + " " + GetQuantityForSigText(dto) + " " + GetUomForSigText(dto);
			}

			// Trim removes the leading space left when the record is empty and the ChangeRx fields
			// were appended.
			return patientMedicationRecord.Trim();
		}

		private static string GetDurationForSigText(SigwriterResultsDto dto)
		{
			// A null Days gives " days;" with a leading space; Days 30 gives "30 days;".
			string durationString = " days;";
			if (dto.Instruction.Days != null)
			{
				durationString = dto.Instruction.Days + " days;";
			}
			return durationString;
		}

		private static string GetQuantityForSigText(SigwriterResultsDto dto)
		{
			// An empty or null quantity keeps the bare label, e.g. "Qty: ;"; "30" gives "Qty:
			// 30;".
			string quantityString = "Qty: ;";
			if (!string.IsNullOrEmpty(dto.Instruction.TotalQuantity))
			{
				quantityString = "Qty: " + dto.Instruction.TotalQuantity + ";";
			}
			return quantityString;
		}

		private static string GetRefillsForSigText(SigwriterResultsDto dto)
		{
			// A null refill count gives "Refills: ;"; 2 gives "Refills: 2;".
			string refillsString = "Refills: ;";
			if (dto.RefillQuantity != null)
			{
				refillsString = "Refills: " + dto.RefillQuantity + ";";
			}
			return refillsString;
		}

		private static string GetStartStopDatesForSigText(SigwriterResultsDto dto)
		{
			// Each missing date is shown as "?", so a known start and a null stop give "[<start> -
			// ?]". Dates use ToShortDateString, so their format follows the current culture.
			string dateString = "[? - ?]";
			if (dto.Instruction.StartDate != null || dto.Instruction.StopDate != null)
			{
				dateString = "[";
				if (dto.Instruction.StartDate != null)
				{
					dateString = dateString + dto.Instruction.StartDate.Value.ToShortDateString();
				}
				else
				{
					dateString = dateString + "?";
				}
				dateString = dateString + " - ";
				if (dto.Instruction.StopDate != null)
				{
					dateString = dateString + dto.Instruction.StopDate.Value.ToShortDateString();
				}
				else
				{
					dateString = dateString + "?";
				}
				dateString = dateString + "]";
			}
			return dateString;
		}

		private static string GetUomForSigText(SigwriterResultsDto dto)
		{
			string uomString = "UOM: ;";
			// The unit's Name is used as is; a null Name yields "UOM: ;".
			if (dto.UnitOfMeasure != null)
			{
				uomString = "UOM: " + dto.UnitOfMeasure.Name + ";";
			}
			return uomString;
		}

		/// <summary>
		/// Validates the SIG from the DTO and then ends back any errors toe the UI
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		private static List<string> ValidateDRU(SigwriterResultsDto dto, RxChangeRequest rxChangeRequest, Patient patient)
		{
			// The first three checks return a single message at once, because later checks
			// dereference Instruction and Drug. From there on, failures accumulate so one call
			// reports every problem found.
			if (dto == null)
			{
				return new List<string> { "SIG is not valid" };
			}

			if (dto.Instruction == null)
			{
				return new List<string> {"SIG Detail is not valid"};
			}

			if (dto.Drug == null)
			{
				return new List<string> { "SIG Detail is not valid" };
			}

			//Check for validation errors
			List<string> errorList = new List<string>();
			if (string.IsNullOrEmpty(dto.Drug.FederalDeaClassCode))
			{
				errorList.Add("Unknown drug class CANNOT be ePrescribed");
			}
			// A missing NDC is an error only when the drug type text contains the NDC-required
			// marker.
			if (string.IsNullOrEmpty(dto.Drug.Ndc) && dto.Drug.DrugTypeDescription != null && dto.Drug.DrugTypeDescription.Contains("NDC Required for non-supply Rx"))
			{
				errorList.Add("NDC Required for non-supply ePrescibe");
			}
			// MedId is 0 when SigFromRxMedication had no search row, so such DTOs fail here.
			if (dto.Drug.MedId <= 0)
			{
				errorList.Add("User defined drug CANNOT be ePrescribed");
			}
			if (string.IsNullOrEmpty(dto.Drug.Description))
			{
				errorList.Add("Medication can not be ePrescribed because drug name is not valid");
			}
			else if (dto.Drug.Description.Length > 105)
			{
				errorList.Add("Medication can not be ePrescribed because drug name is too long");
			}
			// Both a missing quantity and one rejected by isQuantityNumeric produce the same
			// message.
			if (string.IsNullOrEmpty(dto.Instruction.TotalQuantity) || !RelVisitMedication.isQuantityNumeric(dto.Instruction.TotalQuantity, false))
			{
				errorList.Add("Prescription quantity not valid for ePrescribing");
			}
			if (dto.Instruction.PharmacyInstructions != null && SIGDetail.CompactWhitespaces(dto.Instruction.PharmacyInstructions).Length > 210)
			{
				errorList.Add("Prescription CANNOT be ePrescribed because the comment is too long");
			}
			
			// Directions are rebuilt from the DTO fields here, not read from stored text, so this
			// check matches what CalculateDirections produces.
			string directions = CalculateDirections(dto);
			if (string.IsNullOrEmpty(directions))
			{
				errorList.Add("Medication CANNOT be ePrescribed because drug direction is empty");
			}
			else if (directions.Length > 140)
			{
				errorList.Add("Medication CANNOT be ePrescribed because drug direction is too long");
			}
			if (!string.IsNullOrEmpty(dto.AuthorCode) && dto.AuthorCode.Length > 35)
			{
				errorList.Add("Prescription authorization code is too long (maximum length allowed for ePrescribing is 35 characters)");
			}

			// The schedule is returned as a string, with "0" treated as non-controlled.
			// rxChangeRequest must be non-null because its Patient is read.
			var result = ScheduleEPCS(dto, null, rxChangeRequest.Patient, patient);

			// Any controlled result, including "1", also requires a start date.
			if (result != "0")
			{
				if (dto.Instruction.StartDate == null)
				{
					errorList.Add("Medication Start Date required for EPCS");
				}
			}

			switch (result)
			{
				case "1": // Schedule I
					errorList.Add("Schedule I drugs can not be ePrescribed");
					break;
				case "2": // Schedule II
					// A null refill count fails every schedule check. Schedule II needs exactly 0
					// refills.
					if (dto.RefillQuantity == null || dto.RefillQuantity > 0)
					{
						errorList.Add("Refills not allowed on Schedule II drugs");
					}
					break;
				case "3": // Schedule III
					// Schedules III to V allow 0 to 5 refills, so 6 fails.
					if (dto.RefillQuantity == null || dto.RefillQuantity > 5)
					{
						errorList.Add("Maximum refills of 5 exceeded for Schedule III drug (6 total dispenses)");
					}
					break;
				case "4": // Schedule IV
					if (dto.RefillQuantity == null || dto.RefillQuantity > 5)
					{
						errorList.Add("Maximum refills of 5 exceeded for Schedule IV drug (6 total dispenses)");
					}
					break;
				case "5": // Schedule V
					if (dto.RefillQuantity == null || dto.RefillQuantity > 5)
					{
						errorList.Add("Maximum refills of 5 exceeded for Schedule V drug (6 total dispenses)");
					}
					break;
				// "0" and any unrecognized value add no schedule message.
				default:
					break;
			}

			// An empty list means every check passed.
			return errorList;
		}
	}
}
