/*
 * Stores and reads per-user home dashboard tile configurations, converting between DTOs and
 * business objects through two injected mappers. Save is the main write path: it looks for a
 * record matching the user, tile instance, tile type and primary-control flag, then either creates
 * one or updates the match by copying its key into the DTO. Create and Update call SaveChanges on
 * the given ObjectContext themselves. Delete does not, so its change is left on the context for
 * the caller. Get offers both a key-based read and a criteria-based read.
 */
using AppService.Core.Models.HomeDashboard;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System;

namespace cyviRix.FrameworkBO.HomeDashboard.Configuration
{
    public class HomeDashboardUserConfigurationService: IHomeDashboardUserConfigurationService
    {
        /// <summary>
        /// The _2db mapper copies a DTO onto a business object and is used by Create and Update.
        /// The _2dto mapper builds a new DTO from a business object and is used by both reads.
        /// </summary>
        private readonly IAutoTypeMapper<HomeDashboardUserConfigurationDto, HomeDashboardUserConfiguration> _HomeDashboardUserConfigurationMapper_2db;
        private readonly IAutoTypeMapper<HomeDashboardUserConfiguration, HomeDashboardUserConfigurationDto> _HomeDashboardUserConfigurationMapper_2dto;

        public HomeDashboardUserConfigurationService(
            IAutoTypeMapper<HomeDashboardUserConfiguration, HomeDashboardUserConfigurationDto> HomeDashboardUserConfigurationMapper_2dto,
            IAutoTypeMapper<HomeDashboardUserConfigurationDto, HomeDashboardUserConfiguration> HomeDashboardUserConfigurationMapper_2db)
        {
            _HomeDashboardUserConfigurationMapper_2db = HomeDashboardUserConfigurationMapper_2db;
            _HomeDashboardUserConfigurationMapper_2dto = HomeDashboardUserConfigurationMapper_2dto;
        }

        public CommandResult<HomeDashboardUserConfigurationDto> Create(ObjectContext objectContext, HomeDashboardUserConfigurationDto hdConfig)
        {
            // Rejects a DTO whose Pk already names a stored record. When called from Save, Pk is
            // whatever the caller supplied, because Save only sets it on the update path.
            var hduc = objectContext.GetObject<HomeDashboardUserConfiguration>(hdConfig.Pk);

            if (hduc != null)
                return CommandResult.Failure<HomeDashboardUserConfigurationDto>("Home Dashboard User Configuration Pk already exists");

            var newHduc = objectContext.CreateObject<HomeDashboardUserConfiguration>();

            // Transfer Dto parameters to business object parameters.
            var pk = newHduc.HomeDashboardUserConfigurationUid;
            // The key produced by CreateObject is captured before mapping and written back
            // afterwards. Whatever the mapping puts into the uid is discarded, and the new record
            // keeps its generated key.
            _HomeDashboardUserConfigurationMapper_2db.Map(hdConfig, newHduc);
            newHduc.HomeDashboardUserConfigurationUid = pk;

            // The four identifying fields are assigned explicitly after mapping, so they always
            // hold the DTO's values. These are the same fields the criteria-based Read matches on.
            newHduc.IsPrimaryControl = hdConfig.isPrimaryControl;
            newHduc.UserPrmUid = hdConfig.UserId;
            newHduc.TileInstanceUid = hdConfig.TileInstanceId;
            newHduc.TileTypeUid = hdConfig.TileTypeId;

            objectContext.SaveChanges();
            // The generated key is written back so the returned DTO identifies the stored record.
            hdConfig.Pk = newHduc.HomeDashboardUserConfigurationUid;

            return CommandResult.Success(hdConfig);
        }

        private CommandResult<HomeDashboardUserConfigurationDto> Read(ObjectContext objectContext, Guid hdUserConfigurationId)
        {
            // Unlike the criteria-based Read, this one copies TileData into Data explicitly. A
            // missing record yields a Failure with an empty message.
            var hduc = objectContext.GetObject<HomeDashboardUserConfiguration>(hdUserConfigurationId); 

            if (hduc == null)
                return CommandResult.Failure<HomeDashboardUserConfigurationDto>("");

            var hducn = _HomeDashboardUserConfigurationMapper_2dto.Map(hduc);
            hducn.Data = hduc.TileData;
            return CommandResult.Success(hducn);
        }

        private CommandResult<HomeDashboardUserConfigurationDto> Read(ObjectContext objectContext, Guid UserId, Guid InstanceId, Guid TypeId, bool IsPrmaryControl = true)
        {
            // The placeholders are filled in order from the four arguments. The primary-control
            // flag defaults to true.
            var hduc = new HomeDashboardUserConfigurationFactory(objectContext).FindFirst("UserPrmUid = {0} AND TileInstanceUid = {1} AND TileTypeUid = {2} AND IsPrimaryControl = {3}", UserId, InstanceId, TypeId, IsPrmaryControl); 

            // A missing record is a Success with a null Result rather than a Failure. Save relies
            // on this to choose between creating and updating.
            if (hduc == null)
                return CommandResult.Success((HomeDashboardUserConfigurationDto)null); //Null result to indicate no record exists

            var hducn = _HomeDashboardUserConfigurationMapper_2dto.Map(hduc);
            return CommandResult.Success(hducn);
        }

        private CommandResult<HomeDashboardUserConfigurationDto> Update(ObjectContext objectContext, HomeDashboardUserConfigurationDto hdConfig)
        {
            // Every mapped field of the DTO is copied onto the stored object. The input DTO is
            // returned as given, not re-read.
            var hduc = new HomeDashboardUserConfigurationFactory(objectContext).FindObject(hdConfig.Pk);
            if (hduc == null)
                return CommandResult.Failure<HomeDashboardUserConfigurationDto>("Invalid homeDashboardUserConfiguration Primary key.");

            _HomeDashboardUserConfigurationMapper_2db.Map(hdConfig, hduc);
            objectContext.SaveChanges();
            return CommandResult.Success(hdConfig);
        }

        public CommandResult<HomeDashboardUserConfigurationDto> Delete(ObjectContext objectContext, HomeDashboardUserConfigurationDto hdConfig)
        {
            // Only the deletion is made here. Persisting it depends on a later SaveChanges on the
            // same context.
            var recordToDelete = new HomeDashboardUserConfigurationFactory(objectContext).FindObject(hdConfig.Pk);
            if (recordToDelete == null)
                return CommandResult.Failure<HomeDashboardUserConfigurationDto>("homeDashboardUserConfiguration does not exist.");

            recordToDelete.Delete();
            return CommandResult.Success(hdConfig);
        }

        public CommandResult<HomeDashboardUserConfigurationDto> Get(ObjectContext objectContext, Guid hdUserConfigurationId)
        {
            return Read(objectContext, hdUserConfigurationId);
        }

        public CommandResult<HomeDashboardUserConfigurationDto> Get(ObjectContext objectContext, Guid userId, Guid InstanceId, Guid TypeId, bool IsPrimaryControl = true)
        {
            return Read(objectContext, userId, InstanceId, TypeId, IsPrimaryControl);
        }
        public CommandResult<HomeDashboardUserConfigurationDto> Save(ObjectContext objectContext, HomeDashboardUserConfigurationDto hdConfig)
        {
            // The lookup uses the DTO's own identifying fields, so at most one record per user,
            // tile instance, tile type and flag is targeted.
            var readResponse = Read(objectContext, hdConfig.UserId, hdConfig.TileInstanceId, hdConfig.TileTypeId, hdConfig.isPrimaryControl);
            if(readResponse.Result == null)
            {
                 return Create(objectContext, hdConfig );
            }
            else
            {
                // Copying the found key makes Update write to the existing record instead of the
                // caller's Pk.
                hdConfig.Pk = readResponse.Result.Pk;
                return Update(objectContext, hdConfig);
            }
        }
    }
}
