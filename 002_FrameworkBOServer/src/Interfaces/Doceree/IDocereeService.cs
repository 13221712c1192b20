/*
 * Declares the login content calls: a content code, two flags returned as plain bools, and the
 * login content itself, which is the only result wrapped in a CommandResult.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Xml;
using System.Xml.Linq;
using AppService.Core.Models.Doceree;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using log4net;
using Neo.Framework;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Doceree;

namespace FrameworkBO.Server.Interfaces.Doceree
{
    public interface IDocereeService
    {
        string GetLoginContentCode();
        bool GetLoginContentDisplayDisable();
        bool GetRegistrationCustomerLicenseIsTest();
        CommandResult<DocereeResponseDto> GetDocereeLoginContent();
    }
}
