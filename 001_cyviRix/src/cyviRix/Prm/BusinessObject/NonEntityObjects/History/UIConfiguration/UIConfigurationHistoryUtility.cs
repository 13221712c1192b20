using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Configuration = cyviRix.Prm.BusinessObject.UIConfiguration;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.History.UIConfiguration
{
    /// <summary>
    /// The versions of a UI configuration (a form layout): UIConfigurationHistory rows of the configuration, numbered by
    /// Sequence. The latest version is a draft until it is published; saving changes the draft, or starts a new one
    /// after a published version, and a draft can be discarded. The configuration row keeps the name, external id,
    /// notes and inactive flag, and the data of the version last published.
    /// </summary>
    public class UIConfigurationHistoryUtility
    {
        private readonly string keyColumn;
        private readonly ObjectContext objectContext;
        private readonly Guid? userUid;

        public UIConfigurationHistoryUtility(Guid uiConfigurationUid, string keyColumn, ObjectContext objectContext, bool reload, Guid? userUid)
        {
            this.keyColumn = keyColumn;
            this.objectContext = objectContext;
            this.userUid = userUid;
        }

        public UIConfigurationHistoryUtility(string uiConfigurationUid, string keyColumn, ObjectContext objectContext, bool reload, Guid? userUid)
            : this(new Guid(uiConfigurationUid), keyColumn, objectContext, reload, userUid)
        {
        }

        /// <summary>The latest version; with <paramref name="currentMajorVersion"/>, the latest published one. Null when there is none.</summary>
        public UIConfigurationHistory GetCurrentUiConfigurationHistory(Guid uiConfigurationUid, bool currentMajorVersion)
        {
            return History(uiConfigurationUid).FirstOrDefault(h => !currentMajorVersion || h.IsPublished);
        }

        public UIConfigurationHistory UpdateUIConfiguration(string uiConfigurationUid, Guid dataTypeUid, string name, JObject data, bool isPublished, bool inactive,
            string externalId, string notes)
        {
            return UpdateUIConfiguration(new Guid(uiConfigurationUid), dataTypeUid, name, data, isPublished, inactive, externalId, notes);
        }

        /// <summary>Saves the layout into the draft (a new one after a published version) and the configuration's own fields (a new configuration for an empty id); returns the version.</summary>
        public UIConfigurationHistory UpdateUIConfiguration(Guid uiConfigurationUid, Guid dataTypeUid, string name, JObject data, bool isPublished, bool inactive,
            string externalId, string notes)
        {
            if (uiConfigurationUid == Guid.Empty)
            {
                uiConfigurationUid = Guid.NewGuid();
            }
            Configuration configuration = objectContext.GetObject<Configuration>(uiConfigurationUid)
                ?? (Configuration)objectContext.CreateObject(typeof(Configuration), uiConfigurationUid);
            UIConfigurationHistory latest = History(uiConfigurationUid).FirstOrDefault();
            UIConfigurationHistory version = latest;
            if (latest == null || latest.IsPublished)
            {
                version = (UIConfigurationHistory)objectContext.CreateObject(typeof(UIConfigurationHistory));
                version.UIConfigurationUid = uiConfigurationUid;
                version.GroupingUid = latest != null ? latest.GroupingUid : Guid.NewGuid();
                version.Sequence = latest != null ? latest.Sequence + 1 : 1;
            }
            string text = data == null ? null : data.ToString(Formatting.None);
            version.UIConfigurationDataTypeUid = dataTypeUid;
            if (version.UIConfigurationHistoryData == null)
            {
                version.UIConfigurationHistoryData = (UIConfigurationHistoryData)objectContext.CreateObject(typeof(UIConfigurationHistoryData));
            }
            version.UIConfigurationHistoryData.Data = text;
            version.IsPublished = isPublished;
            configuration.Name = name;
            configuration.ExternalID = externalId;
            configuration.Notes = notes;
            configuration.Inactive = inactive;
            if (isPublished)
            {
                configuration.Data = text;
            }
            if (userUid.HasValue)
            {
                version.LastModifiedByUid = userUid.Value;
            }
            return version;
        }

        /// <summary>Deletes the draft (the latest version when it is unpublished); returns the version now latest, or null.</summary>
        public UIConfigurationHistory DiscardUnpublishedHistory(Guid uiConfigurationUid)
        {
            List<UIConfigurationHistory> history = History(uiConfigurationUid);
            if (history.Count > 0 && !history[0].IsPublished)
            {
                history[0].Delete();
                history.RemoveAt(0);
            }
            return history.FirstOrDefault();
        }

        private List<UIConfigurationHistory> History(Guid uid)
        {
            var spec = new FetchSpecification(typeof(UIConfigurationHistory)) { Qualifier = Qualifier.Format(keyColumn + " = {0}", uid) };
            return objectContext.GetObjects<UIConfigurationHistory>(spec).Cast<UIConfigurationHistory>().OrderByDescending(h => h.Sequence).ToList();
        }
    }
}
