/*
 * Contract for shaping outage details. It creates a default SystemStatusOutageDetails and offers
 * four steps on an existing one: three void steps can only work by changing that object in place,
 * and IsEmpty tests it.
 */
using AppService.Core.Models.SystemStatus;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.SystemStatus;

namespace FrameworkBO.Server.Interfaces.SystemStatus
{
    public interface ISystemStatusOutageCreator
    {
        SystemStatusOutageDetails CreateDefaultOutageStatus();
        void SetMissingData(SystemStatusOutageDetails outagesDto);
        bool IsEmpty(SystemStatusOutageDetails outagesDto);
        void SetIndication(SystemStatusOutageDetails outagesDto);
        void FixNulls(SystemStatusOutageDetails outagesDto);
    }
}
