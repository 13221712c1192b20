using System;
using System.IO;
using AppService.Core.Models.Filter;
using AutoMapper;
using cyviRix.FrameworkBO.Filters;
using cyviRix.FrameworkBO.Mappers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    /// <summary>
    /// Saved UI filters: a user saves a filter as the default for its filter type, reads it back as the default,
    /// and saving it again as not default drops the user's default, mapped by the start's AutoMapper profiles.
    /// </summary>
    [Collection("Start")]
    public class UIFilterTests
    {
        [Fact]
        public void AFilterSavedAsDefaultIsTheUsersDefaultUntilItIsSavedAsNotDefault()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var service = new UIFilterService(new AutoTypeMapper<UIFilterDto, ListUIFilter>(Mapper.Instance), new AutoTypeMapper<ListUIFilter, UIFilterDto>(Mapper.Instance));
                Guid user = Guid.NewGuid();
                Guid filterType = Guid.NewGuid();
                var dto = new UIFilterDto { Name = "My open visits", FilterTypeId = filterType.ToString(), Data = "{\"status\":\"open\"}", IsDefault = true };

                Assert.False(service.CreateOrUpdate(new ObjectContext(), new UIFilterDto { FilterTypeId = filterType.ToString(), Data = "{}" }, user).IsSuccess);
                var saved = service.CreateOrUpdate(new ObjectContext(), dto, user);

                Assert.True(saved.IsSuccess);
                Assert.NotEqual(Guid.Empty, saved.Result.Pk);
                var byDefault = service.GetDefault(new ObjectContext(), filterType, user).Result;
                Assert.Equal(saved.Result.Pk, byDefault.Pk);
                Assert.Equal("My open visits", byDefault.Name);
                Assert.True(byDefault.IsDefault);
                Assert.Equal("open", Newtonsoft.Json.Linq.JObject.Parse(byDefault.Data)["status"].ToString());
                Assert.Equal(Guid.Empty, service.GetDefault(new ObjectContext(), filterType, Guid.NewGuid()).Result.Pk);
                Assert.True(saved.Result.IsDefault);

                byDefault.IsDefault = false;
                Assert.True(service.CreateOrUpdate(new ObjectContext(), byDefault, user).IsSuccess);
                Assert.Equal(Guid.Empty, service.GetDefault(new ObjectContext(), filterType, user).Result.Pk);
                Assert.Equal("My open visits", service.GetFilterData(new ObjectContext(), saved.Result.Pk, user).Result.Name);

                // Another user marks the shared filter as their default; it is not the first user's default.
                Guid other = Guid.NewGuid();
                byDefault.IsDefault = true;
                Assert.True(service.CreateOrUpdate(new ObjectContext(), byDefault, other).Result.IsDefault);
                Assert.False(service.GetFilterData(new ObjectContext(), saved.Result.Pk, user).Result.IsDefault);
                Assert.True(service.GetFilterData(new ObjectContext(), Guid.NewGuid(), user).IsSuccess);
            }
        }
    }
}
