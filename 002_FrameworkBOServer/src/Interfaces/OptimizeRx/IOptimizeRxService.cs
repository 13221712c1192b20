/*
 * Declares the OptimizeRx login content. It exposes a flag for whether showing the content is
 * disabled, and an async fetch that returns it as an OptimizeRxLoginDto in a CommandResult.
 */
using AppService.Core.Models.HomeDashboard;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using FrameworkBO.Server.OptimizeRx;

namespace FrameworkBO.Server.Interfaces.OptimizeRx
{
    public interface IOptimizeRxService
    {
        bool GetLoginContentDisplayDisable();
        Task<CommandResult<OptimizeRxLoginDto>> GetOptimizeRxLoginContent();
    }
}
