/*
 * Contract for reading practice settings and the custom portal footer. Each comes as a pair: one
 * form takes no context, and the other works inside the caller's ObjectContext. The settings also
 * have an async form over IObjectContextAsync.
 */
using AppService.Core.Models.Settings;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using System;
using Neo.Core;
using FrameworkBO.Server.Practice;

namespace FrameworkBO.Server.Interfaces.Practice
{
    public interface IPracticeSettingsService
    {
        AppService.Core.Models.Practice.PracticeSettingsDto GetPracticeSettings();
        AppService.Core.Models.Practice.PracticeSettingsDto GetPracticeSettings(ObjectContext objectContext);
        System.Threading.Tasks.Task<AppService.Core.Models.Practice.PracticeSettingsDto> GetPracticeSettingsAsync(IObjectContextAsync objectContext);
        string GetCustomPortalFooter();
        string GetCustomPortalFooter(ObjectContext objectContext);
    }
}
