/*
 * Declares a document linking job runner with a single parameterless void Run. Since Run takes no
 * arguments and returns nothing, an implementation must get its inputs from its own state and can
 * report only through side effects or exceptions.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Services;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Authentication;
using UsageMetrics = cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.AiDocumentLinking.UnlinkedDocuments;

namespace FrameworkBO.Server.Interfaces.AiDocumentLinking
{
    public interface IAidlDocumentLinkingJobRunner
    {
        void Run();
    }
}
