/*
 * Declares deposit creation from a CreateDepositDto, returning a Guid in a CommandResult. A parent
 * WorkflowLog and a suggested ARBatch may also be passed, and both default to null.
 */
using AppService.Frameworks.Validation;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Models.Financials.DepositProcessing;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

// ReSharper disable once CheckNamespace
namespace cyviRix.FrameworkBO.Interfaces.Financials.DepositProcessing
{
    public interface IDepositProcessorService
    {
        CommandResult<Guid> CreateDeposit(ObjectContext objectContext, CreateDepositDto createDepositDto,
            WorkflowLog parentWorkflowLog = null, ARBatch suggestedDepositBatch = null);
    }
}
