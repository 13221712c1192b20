/*
 * Declares reading, updating and deleting network relations in an ObjectContext. Reads and updates
 * are addressed by a string id plus an item or target Guid. An update takes the full set of
 * selected Guids, and deleting all relations takes no id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Validation;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Networks;

namespace FrameworkBO.Server.Interfaces.Networks
{
    public interface INetworksService
    {
        CommandResult DeleteAllNetworksRelations(ObjectContext objectContext);
        CommandResult<IEnumerable<Guid>> GetNetworksRelationsList(string id, ObjectContext objectContext, Guid itemPk);
        CommandResult UpdateNetworksRelations(string id, ObjectContext objectContext, Guid targetId, IEnumerable<Guid> selectedIds);
    }
}
