/*
 * Chooses where the quick start guide appears for a user. A stored procedure returns XML for that
 * user, which is deserialized into three counts, and those counts choose between Banner, NavBar
 * and Me.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AppService.Core.Models.ExternalMaterial;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Xml;
using Neo.Core;
using Neo.Database;

namespace FrameworkBO.Server.ExternalMaterial.Strategies
{
	/// <summary>
	/// Target of the XML returned for the user; a count of zero means no limit in the location
	/// checks below.
	/// </summary>
	[Serializable]
	public class ExternalMaterialQuickStartGuideStrategyData
	{
		public int ShowBannerCount { get; set; }
		public int ShowOnNavBarCount { get; set; }
		public int LogonCount { get; set; }
	}
	
	[InstanceType(ClassName = "ExternalMaterialStrategyQuickStartGuide", InstanceId = "F296B042-3353-4E62-9BEB-2A605529922A", IsDefault = false)]
	public class ExternalMaterialStrategyQuickStartGuide : IExternalMaterialStrategy
	{
		public async Task<ExternalMaterialLocationType> DetermineLocationAsync(ObjectContext objectContext, ExternalMaterialStrategyData data)
		{
			var settings = await LoadStrategyDataAsync(objectContext, data);

			// A zero banner limit keeps the guide in the banner at every logon. For example, with
			// ShowBannerCount 3 and ShowOnNavBarCount 10, logon 3 gives Banner, 5 gives NavBar and
			// 11 gives Me.
			if (settings.ShowBannerCount == 0 || settings.LogonCount <= settings.ShowBannerCount) 
			{
				return ExternalMaterialLocationType.Banner;
			}

			// Reached only after the banner limit is passed; a zero here keeps the guide on the
			// nav bar from then on.
			if (settings.ShowOnNavBarCount == 0 || settings.LogonCount <= settings.ShowOnNavBarCount) 
			{
				return ExternalMaterialLocationType.NavBar;
			}

			return ExternalMaterialLocationType.Me;
		}

		private async Task<ExternalMaterialQuickStartGuideStrategyData> LoadStrategyDataAsync(ObjectContext objectContext, ExternalMaterialStrategyData data)
		{
			var queryResult = await GetStrategyDataFromDatabase(objectContext, data);

			return ConvertXmlToStrategyData(queryResult);
		}

		private static async Task<string> GetStrategyDataFromDatabase(ObjectContext objectContext, ExternalMaterialStrategyData data)
		{
			var command = new DbObjectContextCommand("GetExternalMaterialStrategyQuickStartGuideData")
			{
				CommandType = CommandType.StoredProcedure
			};

			command.AddParameter("@UserUid", data.UserUid);

			return await objectContext.ExecuteScalarAsync<string>(command);
		}

		private ExternalMaterialQuickStartGuideStrategyData ConvertXmlToStrategyData(string xml)
		{
			return xml.DeserializeFromString<ExternalMaterialQuickStartGuideStrategyData>();
		}
	}
}
