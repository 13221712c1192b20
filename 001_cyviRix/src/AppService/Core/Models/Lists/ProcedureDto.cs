/*
 * One procedure: Guid, code, code-type name, notes, a short description, and two display strings
 * joining description and code, one of them with modifiers.
 */
using System;

namespace AppService.Core.Models.Lists
{
    public class ProcedureDto
    {
        public string Code { get; set; }
        public string DescriptionAndCode { get; set; }
        public string DescriptionAndCodeWithModifiers { get; set; }
        public string Notes { get; set; }
        public string ProcedureCodeTypeName { get; set; }
        public Guid ProcedureId { get; set; }
        public string ShortDescription { get; set; }
    }
}
