/*
 * Declares a document job runner whose Run takes no arguments. Rate limits therefore reach it only
 * through SetupRateLimiters, which takes two configuration DTOs, or through state the
 * implementation already holds.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using Neo.Core;
using FrameworkBO.Server.AiDocumentLinking.Kno2Documents;

namespace FrameworkBO.Server.Interfaces.AiDocumentLinking
{
    public interface IAidlKno2DocumentJobRunner
    {
        void Run();
        void SetupRateLimiters(AidlKno2ConfigDto kno2ConfigDto, AidlConfigDto aidlConfigDto );
    }
}
