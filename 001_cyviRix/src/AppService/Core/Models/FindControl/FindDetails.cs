/*
 * Describes a find selection: a table id and key, the selected item strings, a test-mode flag, and
 * untyped settings for test and production modes.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FindDetails
    {
        public List<string> FindSelectedItems { get; set; }
        public string FindTableId { get; set; }
        public Guid FindTablePk { get; set; }
        public object ProductionModeSettings { get; set; }
        public bool TestMode { get; set; }
        public object TestModeSettings { get; set; }
    }
}
