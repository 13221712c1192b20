/*
 * Describes one DPN node's content: display names, natural-language text, conjunctor, external id
 * and find-table references. RelDpnGroupDpnNodeDto.ToXElement reads these fields, writing
 * SelectedName in place of Name when set and skipping empty strings and Guid.Empty.
 */
using System;

namespace AppService.Core.Models.FND.Favorite
{
    public class DpnNodeDto
    {
        public string Conjunctor { get; set; }
        public Guid DpnNodeId { get; set; }
        public bool ExcludeFromReport { get; set; }
        public string ExternalId { get; set; }
        public Guid FindId { get; set; }
        public Guid FindTableId { get; set; }
        public string FindTableStringId { get; set; }
        public string Name { get; set; }
        public string NaturalLanguage { get; set; }
        public Guid ParentRelDpnGroupDpnNodeId { get; set; }
        public string SelectedName { get; set; }
    }
}
