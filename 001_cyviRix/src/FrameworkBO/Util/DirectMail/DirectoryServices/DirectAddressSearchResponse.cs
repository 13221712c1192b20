/*
 * Carries the result of a Direct address directory search: a success flag, description and action
 * text, and the matching entries.
 */
using System;
using System.Collections.Generic;


namespace FrameworkBO.Util.DirectMail.DirectoryServices
{
    [System.Serializable]
    public class DirectAddressSearchResponse
    {
        public DirectAddressSearchResponse()
        {
            // Starts as an empty list so results can be appended without a null check.
            SearchResults = new List<DirectAddressSearchResultEntry>();
        }
        public bool Success { get; set; }
        public string Description { get; set; }
        public string Action { get; set; }
        public List<DirectAddressSearchResultEntry> SearchResults { get; set; }
    }
}
