/*
 * Reads and writes the Facility Portal configuration kept in ListProductParameter rows, each
 * looked up by a SystemGuid constant: XML for the user setting and the message-routing list, a
 * plain string for attachment extensions, and nullable integers for the attachment limits.
 * PostFacilityPortalConfiguration builds XML with the Generate methods, and GetUserSetting and
 * GetUsersAndUserGroups parse that same layout back, so element names on both sides must stay in
 * step. GetFacilityPortalConfigurationDto gathers every value, plus JalvoTec integration details,
 * into one DTO. Writes only set properties on objects in the caller's ObjectContext and never save
 * them here.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Linq;
using AppService.Core.Models.FacilityPortal;
using cyviRix.FrameworkBO.Interfaces.FacilityPortal;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Xml = System.Xml.Linq;
using Neo.Framework;
using Neo.Core.Qualifiers;
using AppService.Frameworks.Validation;
using static AppService.Core.Models.FacilityPortal.FacilityPortalConfigurationsDto;
using cyviRix.FrameworkBO.Util.IntegrationPartners.JalvoTec;
using AppService.Core.Models.JalvoTec;

namespace cyviRix.FrameworkBO.FacilityPortal
{
    public class FacilityPortalSettingsService : IFacilityPortalSettingsService
    {
        /// <summary>
        /// updates UserSetting, UsersAndUserGroups, AllowedAttachmentExtensions, AttachmentSizeLimit, and AttachmentNumberLimit fields in the ListProductParameter table
        /// </summary>
        /// <param name="facilityPortalConfigurationDto">DTO from the FacilityPortalSettingsController POST method if the updated record</param>
        /// <returns></returns>
        public CommandResult<bool> PostFacilityPortalConfiguration(ObjectContext objectContext, FacilityPortalConfigurationsDto facilityPortalConfigurationDto)
        {
            // The context is checked before any factory is built, because every lookup below
            // depends on it.
            if (objectContext == null)
            {
                return CommandResult.Failure<bool>("ObjectContext has not been initialized.");
            }
            ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(objectContext);

            // The five parameters are handled in a fixed order and each missing row returns a
            // failure at once. Values assigned before that point stay set on their objects in the
            // context; nothing here reverts them.
            ListProductParameter productParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameter_FacilityPortal_UserSetting);
            if (productParameter == null)
            {
                return CommandResult.Failure<bool>("List Product Parameter entry for user setting does not exist.");
            }

            // A null UserSetting still writes an empty UserSetting element. GetUserSetting then
            // finds no uid and returns null, so a cleared setting reads back as null.
            productParameter.XMLValue = GenerateUserSettingXml(facilityPortalConfigurationDto.UserSetting);

            productParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameter_FacilityPortal_UserAndUserGroup);
            if (productParameter == null)
            {
                return CommandResult.Failure<bool>("List Product Parameter entry for users and user groups does not exist.");
            }

            // The collection is enumerated directly, so callers pass an empty list rather than
            // null to clear routing. An empty list writes an empty CollectionList.
            productParameter.XMLValue = GenerateUsersAndUserGroupsXml(facilityPortalConfigurationDto.UsersAndUserGroups);

            productParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameter_FacilityPortal_AllowedAttachmentExtensions);
            if (productParameter == null)
            {
                return CommandResult.Failure<bool>("List Product Parameter entry for attachment extensions does not exist.");
            }

            // The string is stored unchanged, with no parsing or validation of the extensions.
            productParameter.StringValue = facilityPortalConfigurationDto.AllowedAttachmentExtensions;

            productParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameter_FacilityPortal_AttachmentSizeLimit);
            if (productParameter == null)
            {
                return CommandResult.Failure<bool>("List Product Parameter entry for attachment size limit does not exist.");
            }
            // IntegerValueNull takes the nullable value as given, so a null limit in the DTO
            // clears the stored limit.
            productParameter.IntegerValueNull = facilityPortalConfigurationDto.AttachmentSizeLimit;

            productParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameter_FacilityPortal_AttachmentNumberLimit);
            if (productParameter == null)
            {
                return CommandResult.Failure<bool>("List Product Parameter entry for attachment number limit does not exist.");
            }

            productParameter.IntegerValueNull = facilityPortalConfigurationDto.AttachmentNumberLimit;

            // The bool is converted to the CommandResult<bool> return type.
            return true;
        }

        /// <summary>
        /// Creates the XML to be used as input for the ListProductParameter XMLValue field for the user setting
        /// </summary>
        /// <param name="userSetting"></param>
        /// <returns></returns>
        public string GenerateUserSettingXml(UserSettingDto userSetting)
        {
            // The output is a comment followed by a UserSetting root with UserSettingUid and Name
            // children, the shape GetUserSetting reads with its XPath queries.
            Xml.XDocument xdocument = new Xml.XDocument();
            xdocument.Add(new Xml.XComment($"Facility Portal User Setting"));
            Xml.XElement xelement = new Xml.XElement("UserSetting");
            if (userSetting != null)
            {
                // Guid.ToString uses the hyphenated form, which Guid.TryParse in GetUserSetting
                // accepts.
                xelement.Add(new Xml.XElement("UserSettingUid") { Value = userSetting.UserSettingUid.ToString() });
                xelement.Add(new Xml.XElement("Name") { Value = userSetting.Name });
            }
            xdocument.Add(xelement);

            return xdocument.ToString();
        }

        /// <summary>
        /// Creates the XML to be used as input for the ListProductParameter XMLValue field for the UsersAndUserGroups
        /// </summary>
        /// <param name="usersAndUserGroups"></param>
        /// <returns></returns>
        public string GenerateUsersAndUserGroupsXml(IEnumerable<UserAndUserGroupDto> usersAndUserGroups)
        {
            Xml.XDocument xdocument = new Xml.XDocument();
            // The layout is a CollectionList root with one Entry per item, each holding Uid and
            // Name. GetUsersAndUserGroups looks for exactly these names.
            xdocument.Add(new Xml.XComment($"Facility Portal Message Routing"));

            Xml.XElement xmlListRoot = new Xml.XElement("CollectionList");
            foreach (var usersAndUserGroup in usersAndUserGroups)
            {
                Xml.XElement xmlNode = new Xml.XElement("Entry");
                xmlNode.Add(new Xml.XElement("Uid") { Value = usersAndUserGroup.Uid.ToString() });
                xmlNode.Add(new Xml.XElement("Name") { Value = usersAndUserGroup.Name });
                xmlListRoot.Add(xmlNode);
            }

            xdocument.Add(xmlListRoot);

            return xdocument.ToString();
        }

        /// <summary>
        /// Retrieves an instance of FacilityPortalConfigurationDto with all relevent configurations
        /// </summary>
        /// <returns></returns>
        public CommandResult<FacilityPortalConfigurationsDto> GetFacilityPortalConfigurationDto(ObjectContext objectContext)
        {
            // Each getter returns null or an empty sequence when its row is missing, so this DTO
            // is built even on a partly configured system.
            FacilityPortalConfigurationsDto facilityPortalConfigurationDto = new FacilityPortalConfigurationsDto
            {
                AllowedAttachmentExtensions = GetAllowedAtttachmentExtensions(objectContext),
                AttachmentNumberLimit = GetAttachmentNumberLimit(objectContext),
                AttachmentSizeLimit = GetAttachmentSizeLimit(objectContext),
                UsersAndUserGroups = GetUsersAndUserGroups(objectContext),
                UserSetting = GetUserSetting(objectContext),
                JalvoTecIntegrationPartner = getJalvoTecIntegrationPartner(objectContext)
            };
            return facilityPortalConfigurationDto;
        }
        private UserSettingDto GetUserSetting(ObjectContext objectContext)
        {
            ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(objectContext);

            ListProductParameter productParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameter_FacilityPortal_UserSetting);
            // Both a missing row and an empty XMLValue end up as a null or empty string and give a
            // null result.
            string xml = productParameter?.XMLValue;

            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            // Parse throws on malformed XML. The XPath queries below are relative to the root
            // element, which is UserSetting when the XML was written by GenerateUserSettingXml.
            Xml.XElement root = Xml.XElement.Parse(xml);
            Xml.XElement uidElement = root.XPathSelectElement("./UserSettingUid");
            Xml.XElement nameElement = root.XPathSelectElement("./Name");
            Guid uid;
            // When the element is missing or its text is not a GUID, TryParse leaves uid as
            // Guid.Empty. Such input is treated the same as no setting.
            Guid.TryParse(uidElement?.Value, out uid);

            if (uid != Guid.Empty)
            {
                return new UserSettingDto { UserSettingUid = uid, Name = nameElement?.Value };
            }
            return null;
        }

        public IEnumerable<UserAndUserGroupDto> GetUsersAndUserGroups(ObjectContext objectContext)
        {
            ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(objectContext);

            ListProductParameter productParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameter_FacilityPortal_UserAndUserGroup);
            string xml = productParameter?.XMLValue;

            if (string.IsNullOrEmpty(xml))
            {
                return Enumerable.Empty<UserAndUserGroupDto>();
            }
            // id is captured by the query below. Where writes the parsed GUID into it and the next
            // Select reads it back. This works because LINQ passes each entry through Where and
            // then Select before moving to the next entry.
            Guid id = Guid.Empty;

            // The document is parsed now, but the query is deferred and runs again on each
            // enumeration. Only the first Uid and first Name under each Entry are used. For
            // example, entries whose Uid is "abc", missing, or the all-zero GUID are dropped,
            // while an entry with a valid Uid and no Name yields a null Name.
            return Xml.XDocument.Parse(xml)
                .Descendants("Entry")
                .Select(entry => new 
                { 
                    entry, 
                    uidElement = entry.Descendants("Uid").FirstOrDefault()
                })
                .Select(x => new 
                { 
                    x.entry, 
                    x.uidElement, 
                    nameElement = x.entry.Descendants("Name").FirstOrDefault()
                })
                .Where(x => Guid.TryParse(x.uidElement?.Value, out id) && id != Guid.Empty)
                .Select(x => new UserAndUserGroupDto
                {
                    Uid = id,
                    Name = x.nameElement?.Value
                });
        }

        /// <summary>
        /// Returns the maximum file size limit for a file attachment on the Facility Portal, in megabytes
        /// </summary>
        /// <returns></returns>
        private int? GetAttachmentSizeLimit(ObjectContext objectContext)
        {
            // The row is read through objectContext.GetObject rather than a factory. A missing row
            // gives null, meaning no limit is configured.
            ListProductParameter productParameter = objectContext.GetObject<ListProductParameter>(SystemGuid.ProductParameter_FacilityPortal_AttachmentSizeLimit);
            if (productParameter == null)
            {
                return null;
            }
            return productParameter.IntegerValueNull;
        }

        /// <summary>
        /// Returns a string containing a comma delimited list of allowed extensions for the Facility Portal file attachment
        /// </summary>
        /// <returns></returns>
        private string GetAllowedAtttachmentExtensions(ObjectContext objectContext)
        {
            // The comma-delimited list is returned as stored; a missing row gives null.
            ListProductParameter productParameter = objectContext.GetObject<ListProductParameter>(SystemGuid.ProductParameter_FacilityPortal_AllowedAttachmentExtensions);
            if (productParameter == null)
            {
                return null;
            }
            return productParameter.StringValue;
        }

        /// <summary>
        /// Returns the maxmimum number of allowable file attachments on the Facility Portal
        /// </summary>
        /// <returns></returns>
        private int? GetAttachmentNumberLimit(ObjectContext objectContext)
        {
            // As with the size limit, a missing row and a null IntegerValueNull both come back as
            // null.
            ListProductParameter productParameter = objectContext.GetObject<ListProductParameter>(SystemGuid.ProductParameter_FacilityPortal_AttachmentNumberLimit);
            if (productParameter == null)
            {
                return null;
            }
            return productParameter.IntegerValueNull;
        }
        
        /// <summary>
        /// The mode is read once and used for both RootUrl and the Mode text. Endpoint and Url are
        /// both requested for the FacilityPortal endpoint type.
        /// </summary>
        private JalvoTecIntegrationPartnerDto getJalvoTecIntegrationPartner(ObjectContext objectContext)
        {
            var integrationConfiguration = new JalvoTecIntegrationDetailsCfg(objectContext);
            var mode = integrationConfiguration.GetMode();
            return new JalvoTecIntegrationPartnerDto()
            {
                IsLicensed = integrationConfiguration.IsLicensed(),
                RootUrl = integrationConfiguration.GetRootURL(mode),
                EndPoint = integrationConfiguration.GetEndpoint(JalvoTecIntegrationDetailsCfg.EndpointType.FacilityPortal),
                Mode = mode.ToString(),
                Url = integrationConfiguration.GetUrl(JalvoTecIntegrationDetailsCfg.EndpointType.FacilityPortal)
            };
        }
    }
}
