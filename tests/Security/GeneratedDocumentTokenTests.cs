/*
 * Round-trips an arbitrary request object through GeneratedDocumentJsonWebTokenHandler. GetToken
 * signs it with the configured audience and key, and ValidateAndExtractToken<T> reads it back as
 * the same type. A token checked with another key, a token with an altered end, and a non-token
 * string all fail, and a null request throws.
 */
using System;
using AppService.Core.Configuration;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Security;
using Xunit;

namespace FrameworkBO.Tests.Security
{
    public class GeneratedDocumentTokenTests
    {
        /// <summary>
        /// Each object has its own mutable configuration instance, so a second one can carry a
        /// different key.
        /// </summary>
        sealed class Configured : IServiceConfigurationRepository
        {
            public ServiceConfiguration Configuration { get; } = new ServiceConfiguration
            {
                JwtAudience = "document-viewer",
                JwtPrivateKey = "a-document-signing-secret-of-48-characters-01234"
            };
        }

        /// <summary>
        /// The payload type carried in the token; its two properties are compared after the round
        /// trip.
        /// </summary>
        sealed class DocumentRequest
        {
            public Guid GeneratedDocumentUid { get; set; }
            public string FileName { get; set; }
        }

        [Fact]
        public void TokenCarriesTheDocumentRequestBackOnlyWithTheSameKey()
        {
            var handler = new GeneratedDocumentJsonWebTokenHandler(new Configured());
            var request = new DocumentRequest { GeneratedDocumentUid = Guid.NewGuid(), FileName = "note.pdf" };

            string token = handler.GetToken(request);
            // The type argument tells the handler which type to rebuild from the token.
            var result = handler.ValidateAndExtractToken<DocumentRequest>(token);

            Assert.True(result.IsSuccess);
            Assert.Equal(request.GeneratedDocumentUid, result.Result.GeneratedDocumentUid);
            Assert.Equal("note.pdf", result.Result.FileName);

            var other = new Configured();
            other.Configuration.JwtPrivateKey = "another-document-signing-secret-of-48-chars-9876";
            // The same token checked with a different key fails validation.
            Assert.True(new GeneratedDocumentJsonWebTokenHandler(other).ValidateAndExtractToken<DocumentRequest>(token).IsFailure);
            // Replacing the last two characters changes the signature part, so validation fails.
            Assert.True(handler.ValidateAndExtractToken<DocumentRequest>(token.Substring(0, token.Length - 2) + "xx").IsFailure);
            Assert.True(handler.ValidateAndExtractToken<DocumentRequest>("null").IsFailure);
            // A null payload throws ArgumentNullException instead of producing a token.
            Assert.Throws<ArgumentNullException>(() => handler.GetToken<DocumentRequest>(null));
        }
    }
}
