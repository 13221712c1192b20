/*
 * Contract for importing a PharmacyImportDto against a Guid id inside an ObjectContext that the
 * caller supplies, with the outcome returned as a CommandResult of int.
 */
using AppService.Core.Models.Pharmacy;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Linq;
using FrameworkBO.Server.Pharmacy;

namespace FrameworkBO.Server.Interfaces.Pharmacy
{
    public interface IPharmacyImportService
    {
        CommandResult<int> Import(ObjectContext objectContext, Guid id, PharmacyImportDto importDto);
    }
}
