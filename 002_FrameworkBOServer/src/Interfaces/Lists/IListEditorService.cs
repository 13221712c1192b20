/*
 * Declares one async method that returns the lists shown in the list editor as FindTableDto items,
 * read through the given ObjectContext.
 */
using AppService.Core.Models.Lists;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Security;
using System.Collections.Generic;
using System.Threading.Tasks;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System.Linq;
using FrameworkBO.Server.Lists;

namespace FrameworkBO.Server.Interfaces.Lists
{
    public interface IListEditorService
    {
        Task<IList<FindTableDto>> GetListEditorLists(ObjectContext objectContext);
    }
}
