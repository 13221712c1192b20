/*
 * Defines a three-field plug-in settings DTO and an AutoMapper profile that fills it from the
 * business object by matching member names.
 */
using System;
using AutoMapper;
using Neo.Core;

namespace cyviRix.FrameworkBO.Plugins
{
    public class PlugInSettingsDto
    {
        public Guid PlugInSettingsUid { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class PlugInSettingsMapper : Profile
    {
        public PlugInSettingsMapper()
        {
            CreateMap<cyviRix.Prm.BusinessObject.PlugInSettings, PlugInSettingsDto>();
        }
    }
}
