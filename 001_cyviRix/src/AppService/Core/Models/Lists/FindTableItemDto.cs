/*
 * One find-table item: title, string ID, PkUid, a find control's ID and description, a foreign
 * key's name and integer index, and a ShowInAngular flag.
 */
using System;

namespace AppService.Core.Models.Lists
{
    public class FindTableItemDto
    {
        public string FindControlDescription { get; set; }
        public string FindControlId { get; set; }
        public int ForeignKeyIndex { get; set; }
        public string ForeignKeyName { get; set; }
        public string Id { get; set; }
        public Guid PkUid { get; set; }
        public bool ShowInAngular { get; set; }
        public string Title { get; set; }
    }
}
