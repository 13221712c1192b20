/*
 * Declares one call that takes an ObjectContext, config, Patient and document context and returns
 * a list of RouteByIdentifier; Patient is aliased to the Prm business object type.
 */
using System.Collections.Generic;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Patient = cyviRix.Prm.BusinessObject.Patient;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    public interface IAidlRecipientService
    {
        IList<RouteByIdentifier> GetRecipients(ObjectContext objectContext,
            AidlConfigDto configDto,
            Patient patient,
            AidlDocumentContext documentContext);
    }
}
