/*
 * Holds the raw request and response text plus a parsed ActionResult, which is filled by
 * ProcessRawContent.
 */
using System;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Services;

namespace cyviRix.FrameworkBO.Services.Email.Models {
	public interface ISendGridNorsaviaResponse {
		void ProcessRawContent(String value);

		String ResponseRaw { get; set; }
		String RequestRaw { get; set; }

		ActionResult Result { get; set; }
	}
}
