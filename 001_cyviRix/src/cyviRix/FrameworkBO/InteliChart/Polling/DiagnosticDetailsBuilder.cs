/*
 * Assembles a DiagnosticDetails through a fluent chain: Start creates a builder exposed through
 * IDiagnosticDetailsReason, and each With method stores one value and returns the same builder as
 * IDiagnosticDetailsOptionalValues so further values can be chained. Build copies the message
 * object id and identifier parameters across and composes a single-line diagnostic message from
 * whichever of the other values were set. All state lives in the builder's fields, and Build reads
 * them without clearing them, so repeated calls reflect every value set so far.
 */
using System;
using System.Text;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
	/// <summary>
	/// Responsible for creating a Diagnostic Details object containing information that can be easily correlated with the original patient input.
	/// <para>Instances of the Diagnostic Details have the potential of appearing in the user interface so sensitive information should not be included (i.e. encrypted values).</para>
	/// </summary>
	public class DiagnosticDetailsBuilder : IDiagnosticDetailsReason, IDiagnosticDetailsOptionalValues
	{
		/// <summary>
		/// Starts as a fresh instance so Build never hands out a null parameters object;
		/// WithIcTransactedIdentifierParameters rejects null to keep it that way.
		/// </summary>
		private IcTransactedIdentifierParameters _icTransactedIdentifierParameters = new IcTransactedIdentifierParameters();

		private string _messageId;
		private string _patientExternalId;
		private string _lastName;
		private string _firstName;
		private string _reason;
		private string _messageObjectId;
		private string _relationship;
		private string _condition;
		/// <summary>
		/// Nullable so that an unset date can be told apart from any real date; the message
		/// includes a date only when one was given.
		/// </summary>
		private DateTime? _reportedDate;

		public static IDiagnosticDetailsReason Start()
		{
			return new DiagnosticDetailsBuilder();
		}

		public IDiagnosticDetailsOptionalValues WithReason(string reason)
		{
			_reason = reason;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithDralanoMessageId(string messageId)
		{
			_messageId = messageId;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithPatientExternalId(string patientExternalId)
		{
			_patientExternalId = patientExternalId;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithLastName(string lastName)
		{
			_lastName = lastName;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithFirstName(string firstName)
		{
			_firstName = firstName;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithMessageObjectId(string messageObjectId)
		{
			_messageObjectId = messageObjectId;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithRelationship(string relationship)
		{
			_relationship = relationship;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithCondition(string condition)
		{
			_condition = condition;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithReportedDate(DateTime reportedDate)
		{
			_reportedDate = reportedDate;
			return this;
		}

		public IDiagnosticDetailsOptionalValues WithIcTransactedIdentifierParameters(IcTransactedIdentifierParameters icTransactedIdentifierParameters)
		{
			_icTransactedIdentifierParameters = icTransactedIdentifierParameters ?? throw new ArgumentNullException(nameof(icTransactedIdentifierParameters));
			return this;
		}

		public DiagnosticDetails Build()
		{

			return new DiagnosticDetails
			{
				MessageObjectId = _messageObjectId,
				IcTransactedIdentifierParameters = _icTransactedIdentifierParameters,
				DiagnosticMessage = DiagnosticMessage()
			};
		}

		/// <summary>
		/// Appends parts in a fixed order: patient id, names, message id, relationship, condition,
		/// reported date, reason. A single space goes before a part only once something is already
		/// written, so there is no leading or doubled space; for example, only an external id A1
		/// and a reason Timeout give "PatientId: A1 Reason: Timeout".
		/// </summary>
		private string DiagnosticMessage()
		{
			var builder = new StringBuilder();

			if (!string.IsNullOrEmpty(_patientExternalId))
			{
				builder.Append("PatientId: " + _patientExternalId);
			}

			// Names are written only as a pair; a last name without a first name, or the reverse,
			// leaves both out.
			if (!string.IsNullOrEmpty(_lastName) && !string.IsNullOrEmpty(_firstName))
			{
				if (builder.Length > 0)
				{
					builder.Append(" ");
				}

				builder.Append("LastName: " + _lastName + ", FirstName: " + _firstName);
			}

			if (!string.IsNullOrEmpty(_messageId))
			{
				if (builder.Length > 0)
				{
					builder.Append(" ");
				}

				builder.Append("MessageId: " + _messageId);
			}

			if (!string.IsNullOrEmpty(_relationship))
			{
				if (builder.Length > 0)
				{
					builder.Append(" ");
				}

				builder.Append("Relationship: " + _relationship);
			}

			if (!string.IsNullOrEmpty(_condition))
			{
				if (builder.Length > 0)
				{
					builder.Append(" ");
				}

				builder.Append("Condition: " + _condition);
			}

			if (_reportedDate.HasValue)
			{
				if (builder.Length > 0)
				{
					builder.Append(" ");
				}

				// The date uses its default ToString form for the current culture, time of day
				// included.
				builder.AppendFormat("ReportedDate: {0}", _reportedDate);
			}

			if (!string.IsNullOrEmpty(_reason))
			{
				if (builder.Length > 0)
				{
					builder.Append(" ");
				}

				builder.Append("Reason: " + _reason);
			}

			// Returns an empty string when nothing was set.
			return builder.ToString();
		}
	}
}
