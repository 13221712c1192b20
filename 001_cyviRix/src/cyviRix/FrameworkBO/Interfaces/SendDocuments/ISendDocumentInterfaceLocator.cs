/*
 * Reports whether fax sending and direct email sending are available in the given context.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments
{
    public interface ISendDocumentInterfaceLocator
    {
        bool FaxAvailable(ObjectContext objectContext);
        bool DirectEmailAvailable(ObjectContext objectContext);
    }
}
