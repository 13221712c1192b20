/*
 * Reports whether direct email and fax sending can be offered: direct email when any direct
 * message partner is enabled, and fax when at least one ListFaxServer row has Inactive set to
 * false, looked up after clearing the context's loaded mark for that type.
 */
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentInterfaceLocator : ISendDocumentInterfaceLocator
    {
        public bool DirectEmailAvailable(ObjectContext objectContext)
        {
            return DirectMessageLocator.IsDirectMessageAnyPartnerEnabled(objectContext);
        }

        public bool FaxAvailable(ObjectContext objectContext)
        {
            objectContext.UnMarkAsLoaded(typeof(ListFaxServer));
            var lfsFactory = new ListFaxServerFactory(objectContext);
            var enabledFaxServer = lfsFactory.FindFirst("Inactive = {0}", false);
            return enabledFaxServer != null;
        }
    }
}
