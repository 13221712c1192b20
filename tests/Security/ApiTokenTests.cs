/*
 * Round-trips a user through JsonWebTokenHandler. GetToken signs a token using the configuration's
 * audience, key and timeout, and ValidateAndExtractToken rebuilds the user from it. The test also
 * shows that an altered signature, a handler with another key, and a string that is not a token
 * all fail, and that a null user throws.
 */
using System;
using AppService.Core.Configuration;
using AppService.Core.Models.Users;
using AppService.Core.Security;
using cyviRix.Framework.Interfaces;
using FrameworkBO.Security;
using Xunit;

namespace FrameworkBO.Tests.Security
{
    public class ApiTokenTests
    {
        /// <summary>
        /// Supplies the handler's configuration; the property returns one mutable instance per
        /// object, so a test can change the key after construction.
        /// </summary>
        sealed class Configured : IServiceConfigurationRepository
        {
            public ServiceConfiguration Configuration { get; } = new ServiceConfiguration
            {
                JwtAudience = "mobile-api",
                JwtPrivateKey = "a-signing-secret-of-forty-characters-0123",
                JwtTimeoutDays = 30
            };
        }

        /// <summary>
        /// Builds a user with every field set, so the round trip can compare several of them.
        /// </summary>
        static CurrentUser User()
        {
            return new CurrentUser
            {
                Username = "dr.a", Email = "dr.a@example.org", UserId = Guid.NewGuid(), ClientId = "Tablet", CachePartition = "p1",
                DatabaseServer = "db1", DatabaseName = "cyviRix", Features = new[] { "rx", "chart" }
            };
        }

        [Fact]
        public void IssuedTokenValidatesBackToItsUserAndFailsWhenTamperedOrSignedWithAnotherKey()
        {
            var handler = new JsonWebTokenHandler(new Configured(), new JwtRevocationRepository());
            CurrentUser user = User();

            // Both calls use the same handler, and therefore the same key and audience.
            string token = handler.GetToken(user);
            var result = handler.ValidateAndExtractToken(token);

            Assert.True(result.IsSuccess);
            Assert.Equal(user.UserId, result.Result.User.UserId);
            Assert.Equal("dr.a@example.org", result.Result.User.Email);
            Assert.Equal("cyviRix", result.Result.User.DatabaseName);
            // The features array comes back whole and in its original order.
            Assert.Equal(new[] { "rx", "chart" }, result.Result.User.Features);

            // Replacing the last two characters changes the signature part, so validation fails.
            Assert.True(handler.ValidateAndExtractToken(token.Substring(0, token.Length - 2) + "xx").IsFailure);
            var other = new Configured();
            other.Configuration.JwtPrivateKey = "another-signing-secret-of-forty-chars-987";
            // A second handler with a different key cannot validate the first handler's token.
            Assert.True(new JsonWebTokenHandler(other, new JwtRevocationRepository()).ValidateAndExtractToken(token).IsFailure);
            // Input that is not a token yields a failure result rather than an exception.
            Assert.True(handler.ValidateAndExtractToken("null").IsFailure);
            Assert.Throws<ArgumentNullException>(() => handler.GetToken(null));
        }
    }
}
