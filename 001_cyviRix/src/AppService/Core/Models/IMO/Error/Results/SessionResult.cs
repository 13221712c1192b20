using System.Collections.Generic;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology;

namespace AppService.Core.Models.IMO.Error.Results
{
    public class SessionResult
    {
        public List<SessionSelection> Selections { get; set; }
    }

    /// <summary>One selection the user made in the session: the concepts it stands for.</summary>
    public class SessionSelection
    {
        public List<CodeableConcept> CodableConcepts { get; set; }
    }
}
