/*
 * Describes an employer through its corporation, both as CorporationUid and as the nested object,
 * with notes and the insurance plans linked to it.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FcEmployerDto
    {
        public FcCorporationDto Corporation { get; set; }
        public Guid CorporationUid { get; set; }
        public Guid Id { get; set; }
        public bool Inactive { get; set; }
        public string Notes { get; set; }
        public List<FcRelEmployerInsurancePlanDto> RelEmployerInsurancePlan { get; set; }
    }
}
