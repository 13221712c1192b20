using Neo.Core;
using Neo.Framework;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.USCDI
{
	/// <summary>
	/// The names of the notes and narratives available through USCDI
	/// </summary>
	public enum USCDI_NoteType
	{
		/// <summary>
		/// Member order sets the underlying integer values, so insert new names at the end if
		/// values are stored or serialized.
		/// </summary>
		ConsultationNote,
		DischargeSummaryNote,
		HistoryAndPhysical,
		ProcedureNote,
		ProgressNote,
		ImagingNarrative,
		LaboratoryReportNarrative,
		PathologyReportNarrative
	}
}
