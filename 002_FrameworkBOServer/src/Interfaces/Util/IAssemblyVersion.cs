/*
 * One call that returns the server's version as an AssemblyVersionDto.
 */
using AppService.Core.Models.Common;
using Ardalis.GuardClauses;
using FrameworkBO.Server.Util;

namespace FrameworkBO.Server.Interfaces.Util
{
    public interface IAssemblyVersion
    {
        AssemblyVersionDto GetServerVersion();
    }
}
