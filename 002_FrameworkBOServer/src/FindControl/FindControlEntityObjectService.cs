/*
 * Adds no members to FindControlBaseService beyond its constructor, so its searches and item
 * handling all come from the base class.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces;
using Microsoft.Extensions.Caching.Memory;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlEntityObjectService : FindControlBaseService
    {
        public FindControlEntityObjectService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

    }
}
