/*
 * Email helpers keyed by person Guid: sending templated or custom internet email with optional
 * auditing, checking a Person's email, and resolving a recipient's address and full name.
 */
using Neo.Core;

using cyviRix.Prm.BusinessObject;

using System;
	
namespace cyviRix.FrameworkBO.Util.Email
{
	public interface IEmailUtilities
	{
		/// <summary>
		/// outMessage is passed by ref and may be read on entry, while bFatalError must be assigned
		/// by every implementation.
		/// </summary>
		bool SendInternetEmail(Guid inDefaultFormattingTemplateUid, Guid toPersonUid, bool auditEvent, ref string outMessage, out bool bFatalError);
		bool SendCustomInternetEmail(Guid toPersonUid, string emailSubjectLine, string emailBodyContent, bool auditEvent);
		AppService.Frameworks.Validation.CommandResult<String> GetValidEmail(Person person);

		bool GetToEmailAddress(ObjectContext oc, Guid personUid, ref string sOutEmailAddress, ref string sOutToPersonFullName, ref string sOutMessage);
	}
}
