/*
 * Holds the type, status and name that the value and diagnosis entries inherit.
 */
using System;

namespace AppService.Core.Models.AddIn
{
    public class NoteProcessorEntry
    {
        public NoteProcessorType Type { get; set; }
        public NoteProcessorStatus Status { get; set; }
        public string Name { get; set; }
    }
}
