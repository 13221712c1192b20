/*
 * Declares the contract for loading facility portal user settings and for finding which formatting
 * template applies to a visit, a set of visits or a clinical note type. Both Init overloads report
 * success as a bool and put explanatory text in msg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using AppService.Caching.InMemory;
using AppService.Core.Models.FacilityPortal;
using FrameworkBO.MobileLogging;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Microsoft.Extensions.Caching.Memory;
using Neo;
using Neo.Core;
using FrameworkBO.Server.FacilityPortal;

namespace FrameworkBO.Server.Interfaces.FacilityPortal
{
    public interface IFacilityPortalUserSettingsRepository
    {
        bool Init(out string msg);
        /// <summary>
        /// The longer overload adds an out flag, loadedFromCache, that tells whether the settings
        /// came from a cache. The ignoreCache input lets a caller ask for a fresh load.
        /// </summary>
        bool Init(out string msg, out bool loadedFromCache, bool ignoreCache);
        /// <summary>
        /// Resolves many visits of one patient in a single call and returns a list of
        /// FormattingTemplateIdentifier values. The single-visit lookups return only a Guid.
        /// </summary>
        IList<FormattingTemplateIdentifier> GetTemplateIdsByVisits(IEnumerable<Guid> visitIds, Guid patientId);
        Guid GetFormattingTemplateByVisitId(Guid visitId);
        Guid GetFormattingTemplateByClinicalNoteTypeId(Guid clinicalNoteTypeUid);
    }
}
