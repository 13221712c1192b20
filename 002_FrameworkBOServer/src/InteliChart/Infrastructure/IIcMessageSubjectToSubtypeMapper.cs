/*
 * Maps a message subject to a subtype Guid, and parses JSON into a string-to-Guid dictionary.
 */
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public interface IIcMessageSubjectToSubtypeMapper
    {
        Guid GetSubType(string subject);
		Dictionary<string,Guid> CreateDictionary(string json);
	}
}
