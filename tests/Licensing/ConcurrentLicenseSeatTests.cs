using System;
using System.IO;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Licensing
{
    /// <summary>
    /// Concurrent product seats: a seat is taken only under a licence that counts seats for the product (a fresh
    /// database has none, so no seat is taken); a seat left in use is given back by its id.
    /// </summary>
    [Collection("Start")]
    public class ConcurrentLicenseSeatTests
    {
        [Fact]
        public void NoSeatIsTakenWithoutALicenceAndASeatInUseIsGivenBack()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var seat = context.CreateObject<ProductConcurrentLicenseUse>();
                seat.ProductCode = "TELEHEALTH";
                seat.MachineName = "WS-1";
                seat.ApplicationInstanceUid = Guid.NewGuid();
                context.SaveChanges();

                var service = new ProductConcurrentLicenseUseService();
                var refused = service.RegisterLicenseUse(host.RuntimeContext.DBConnection, Guid.NewGuid(), "WS-2", "TELEHEALTH", seat.ApplicationInstanceUid);
                Assert.Equal(ProductConcurrentLicenseUseService.LicenseStatus.DoesNotHaveValidLicense, refused.LicenseStatus);
                Assert.Equal(Guid.Empty, refused.LicenseUid);
                Assert.Single(new ObjectContext().GetObjects<ProductConcurrentLicenseUse>(new FetchSpecification<ProductConcurrentLicenseUse>()));

                Assert.True(service.DisposeLicenseUse(host.RuntimeContext.DBConnection, seat.ProductConcurrentLicenseUseUid));
                Assert.False(service.DisposeLicenseUse(host.RuntimeContext.DBConnection, seat.ProductConcurrentLicenseUseUid));
                Assert.Empty(new ObjectContext().GetObjects<ProductConcurrentLicenseUse>(new FetchSpecification<ProductConcurrentLicenseUse>()));
            }
        }
    }
}
