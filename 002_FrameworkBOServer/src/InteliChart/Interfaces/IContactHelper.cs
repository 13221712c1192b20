/*
 * Finds a person's contact of a given type; the second overload also reports a contact count
 * through its out parameter.
 */
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IContactHelper
    {
        ContactDefinitionDto GetContact(ObjectContext context, Guid personUid, ContactDefinitionType contactType);
        ContactDefinitionDto GetContact(ObjectContext context, Guid personUid, ContactDefinitionType contactType, out int contactCount);
    }
}
