/*
 * Chooses the statement action for a requested step. It parses each injected action's
 * InstanceTypeAttribute.InstanceId as a ClearGageStatementActions name and compares it with the
 * step. The first match in enumeration order is returned; if none matches, NotImplementedException
 * is thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using cyviRix.Framework.CustomAttributes;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    public class ClearGageStatementActionFactory : IClearGageStatementActionFactory
    {
        private readonly IEnumerable<IClearGageStatementAction> actions;

        public ClearGageStatementActionFactory(IEnumerable<IClearGageStatementAction> actions)
        {
            this.actions = actions;
        }

        public IClearGageStatementAction GetInstance(ClearGageStatementActions statementAction)
        {
            foreach (var action in  actions)
            {
                // Every registered action must carry InstanceTypeAttribute, since InstanceId is
                // read without a null check.
                var instanceType = action.GetType().GetCustomAttribute<InstanceTypeAttribute>();
                if (Enum.TryParse<ClearGageStatementActions>(
                    instanceType.InstanceId, out var clearGageStatementAction))
                {
                    if (clearGageStatementAction == statementAction)
                    {
                        return action;
                    }
                }
            }

            throw new NotImplementedException(nameof(statementAction));
        }
    }
}
