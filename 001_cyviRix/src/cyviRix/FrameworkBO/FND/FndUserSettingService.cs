/*
 * Reads and writes attributes in a user's XML settings, which are held in the Settings property of
 * the UserPRM whose PersonUid matches the user id. Each fetch asks for Settings through
 * IncludeLargeProperties. Reads go through LoadUserSetting. A write changes one attribute on an
 * element that already exists, assigns the document back to SettingsXml, calls SaveSettingsXml and
 * then saves the context. GetPredefinedUserSetting answers one named lookup described by a JSON
 * string of extra properties.
 */
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json.Linq;
using System;
using System.Xml;

namespace cyviRix.FrameworkBO.FND
{
    public class FndUserSettingService : IFndUserSettingService
    {
        public CommandResult<string> GetUserSetting(ObjectContext objectContext, Guid userId, string path, string attribute)
        {
            var userDocument = LoadUserSetting(objectContext, userId);
            // An unknown user gives a failure. A missing element or attribute gives a success with
            // an empty string, so an unset value looks the same as an empty one.
            if (userDocument is null)
            {
                return CommandResult.Failure<string>($"User with ID {userId} could not be found!");
            }

            XmlElement element = userDocument.GetElement(path);
            if (element is null)
            {
                return CommandResult.Success<string>("");
            }

            var result = (element.HasAttribute(attribute)) ? element.GetAttribute(attribute) : "";
            return CommandResult.Success<string>(result);
        }

        public CommandResult<bool> SetUserSetting(ObjectContext objectContext, Guid userId, string path, string attribute, string value)
        {
            var fs = new FetchSpecification<UserPRM>();
            fs.Qualifier = Qualifier.Format("PersonUid = {0}", userId);
            fs.IncludeLargeProperties = new[] { "Settings" };
            var userPrm = new UserPRMFactory(objectContext).FindFirst(fs);

            if (userPrm is null)
            {
                return CommandResult.Failure<bool>($"User with ID {userId} could not be found!");
            }

            var doc = new XmlDocument();
            doc.LoadXml(userPrm.Settings);

            XmlElement element = doc.GetElement(path);
            // The path has to exist already, because no element is created, and a missing element
            // returns a failure.
            if (element is null)
            {
                return CommandResult.Failure<bool>($"Setting path {path} could not be found for user with ID {userId}!");
            }
            // SetAttribute adds the attribute when it is absent and overwrites it when it is
            // present.
            element.SetAttribute(attribute, value);

            //Needed for changes to persist
            userPrm.SettingsXml = doc;
            userPrm.SaveSettingsXml();

            objectContext.SaveChanges(true, 30, "Save User Settings");

            return CommandResult.Success<bool>(true);
        }

        public CommandResult<Object> GetPredefinedUserSetting(ObjectContext objectContext, Guid userId, string name, string additionalProperties)
        {
            // JObject.Parse throws on text that isn't a JSON object, before the name is checked.
            var jObject = JObject.Parse(additionalProperties);
            // A lookup happens only for this name, with type Ordering or Resulting and a non-empty
            // procedureUid. Every other input returns a success holding null.
            if (name == "preselectedDpnGroupUid")
            {
                var orderType = jObject.Property("type")?.Value.ToString();
                var procedureUid = jObject.Property("procedureUid")?.Value.ToString();
                if (orderType == "Ordering" || orderType == "Resulting")
                {
                    if (!string.IsNullOrEmpty(procedureUid))
                    {
                        // For example, type Ordering with procedureUid P gives
                        // //Settings/DynamicProcedureNote/Ordering/Procedure[@ProcedureUid='P'].
                        var xpath = $"//Settings/DynamicProcedureNote/{orderType}/Procedure[@ProcedureUid='{procedureUid}']";

                        var userDocument = LoadUserSetting(objectContext, userId);
                        if (userDocument is null)
                        {
                            return CommandResult.Failure<bool>($"User with ID {userId} could not be found!");
                        }

                        XmlElement element = userDocument.GetElement(xpath);
                        if (element is null)
                        {
                            return CommandResult.Success<string>("");
                        }

                        // Each attribute is null when absent, and both are returned together as an
                        // anonymous object.
                        var dpnGroupUid = (element.HasAttribute("PreSelectedDpnGroupUid")) ? element.GetAttribute("PreSelectedDpnGroupUid") : null;
                        var userDefinedTemplateUid = (element.HasAttribute("PreSelectedUserDefinedTemplateUid")) ? element.GetAttribute("PreSelectedUserDefinedTemplateUid") : null;
                        return CommandResult.Success(new { dpnGroupUid, userDefinedTemplateUid });
                    }
                }
            }

            return CommandResult.Success(null);
        }

        /// <summary>
        /// Returns null for an unknown user, or else a fresh XmlDocument parsed from Settings.
        /// Edits to it are kept only if they are written back the way SetUserSetting does.
        /// </summary>
        private XmlDocument LoadUserSetting(ObjectContext objectContext, Guid userId)
        {
            var fs = new FetchSpecification<UserPRM>();
            fs.Qualifier = Qualifier.Format("PersonUid = {0}", userId);
            fs.IncludeLargeProperties = new[] { "Settings" };
            var userPrm = new UserPRMFactory(objectContext).FindFirst(fs);

            if (userPrm is null)
            {
                return null;
            }

            var doc = new XmlDocument();
            doc.LoadXml(userPrm.Settings);

            return doc;
        }
    }
}
