/*
 * Computes time-frame answers. A time-frame list item, chosen by id or the default, is copied into
 * timespan control properties together with the input dates and value. The properties' ResultText
 * and CalculatedDateTime become the answer and the date. The patient variant first takes birth and
 * death dates from the patient and the event date from the visit. FillInMissingNonPatientValues
 * runs the same calculation to fill a stored TimeFrame.
 */
using AppService.Core.Models.Common;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;
using Neo.Extensions;
using Neo.Framework;
using System;
using System.Globalization;

namespace cyviRix.FrameworkBO.FND
{
	public class FndTimeFrameService : IFndTimeFrameService
	{
		/// <summary>
		/// This changes inDto itself: a missing EventDate is set to today, and the caller's object
		/// keeps that value.
		/// </summary>
		private TimespanControlProperties CreateTimespanControlProperties(ObjectContext objectContext, TimeFrameInputDto inDto)
		{
			if (inDto.EventDate == null)
			{
				inDto.EventDate = DateTime.Today;
			}

			TimespanControlProperties tcp = new();
			var tfFactory = new ListTimeFrameFactory(objectContext);
			ListTimeFrame tf = null;

			// An empty Id falls back to the default time frame.
			tf = tfFactory.FindObject(inDto.Id != Guid.Empty ? inDto.Id : SystemGuid.TimeFrame_Default);

			tcp.EditText = tf.Name;
			tcp.DateTimeProperties.AddToDate = tf.AddToDate;
			tcp.DateTimeProperties.UserBirthDate = tf.UseBirthDate;
			tcp.DateTimeProperties.TimespanUnit = tf.TimespanUnitType;
			tcp.TimeFrameUid = (Guid)tf.TimeFrameUid;
			tcp.DateTimeProperties.EventDate = inDto.EventDate;
			tcp.DateTimeProperties.BirthDate = inDto.BirthDate;
			tcp.DateTimeProperties.DeathDate = inDto.DeathDate;

			// Calendar frames take the input value as it is, even when null. Birth frames use the
			// birth date in invariant form. Other frames use a non-empty input value, or else the
			// frame's DefaultValue when positive, or else null. For example, an empty Value with
			// DefaultValue 3 gives "3".
			if (tcp.TimeFrameUid == SystemGuid.TimeFrame_Calendar)
			{
				tcp.Value = inDto.Value;
			}
			else if (tcp.TimeFrameUid == SystemGuid.TimeFrame_Birth)
			{
				tcp.Value = inDto.BirthDate?.ToString(CultureInfo.InvariantCulture);
			}
			else if (!string.IsNullOrEmpty(inDto.Value))
			{
				tcp.Value = inDto.Value;
			}
			else
			{
				tcp.Value = tf.DefaultValue > 0 ? tf.DefaultValue.ToString() : null;
			}

			return tcp;
		}

		private TimeFrameTypeDto CalculatedTimeFrame(ObjectContext objectContext, TimeFrameInputDto dto)
		{
			var result = new TimeFrameTypeDto();
			var tsCp = CreateTimespanControlProperties(objectContext, dto);
			
			result.Answer = tsCp.ResultText;
			if (tsCp.CalculatedDateTime != null)
			{
				// The date is written in the invariant culture, so FillInMissingNonPatientValues
				// can parse it back the same way.
				result.Date = tsCp.CalculatedDateTime.Value.ToString(CultureInfo.InvariantCulture);
			}
			result.Value = tsCp.Value;
			result.Id = tsCp.TimeFrameUid;

			return result;
		}

		/// <inheritdoc/>
		public CommandResult<TimeFrameTypeDto> NonPatientTimeFrame(ObjectContext objectContext, TimeFrameInputDto inDto)
		{
			var result = CalculatedTimeFrame(objectContext, inDto);
			return CommandResult.Success(result);
		}

		/// <inheritdoc/>
		public CommandResult<TimeFrameTypeDto> PatientTimeFrame(ObjectContext objectContext, Guid patientId, Guid visitId, TimeFrameInputDto inDto)
		{
			// When the patient or visit isn't found, the matching input fields keep their supplied
			// values.
			var patient = objectContext.GetObject<Patient>(patientId);
			if (patient != null)
			{
				inDto.BirthDate = patient.Person.Birthdate;
				inDto.DeathDate = patient.Person.Deathdate;
			}

			var visit = objectContext.GetObject<Visit>(visitId);
			if (visit != null)
			{
				inDto.EventDate = visit.VisitDate;
			}

			var result = CalculatedTimeFrame(objectContext, inDto);
			return CommandResult.Success(result);
		}

		/// <inheritdoc/>
		public void FillInMissingNonPatientValues(ObjectContext objectContext, TimeFrame tf)
		{
			// Clear or empty ids skip the calculation, and the answer, value and fuzzy date are
			// wiped.
			if (tf.TimeFrameUid == SystemGuid.TimeFrame_Clear || tf.TimeFrameUid == Guid.Empty)
			{
				tf.Answer = null;
				tf.Value = null;
				tf.FuzzyDate = null;
				//hl7 clear flavor methodology relies on a useable Timeframe list item
				//if nothing else makes sense, we use the default one
				tf.TimeFrameUid = SystemGuid.TimeFrame_Default;
				return;
			}

			// Only id and value are passed. EventDate therefore becomes today, and the birth and
			// death dates stay unset.
			var dto = new TimeFrameInputDto()
			{
				Id = (Guid)tf.TimeFrameUid,
				Value = tf.Value
			};

			var calculatedTimeFrame = CalculatedTimeFrame(objectContext, dto);

			tf.Answer = calculatedTimeFrame.Answer;
			// Date is written and parsed with the invariant culture; a failed parse leaves
			// FuzzyDate at its earlier value.
			if (DateTime.TryParse(calculatedTimeFrame.Date, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateVal))
			{
				tf.FuzzyDate = dateVal;
			}
		}
	}
}
