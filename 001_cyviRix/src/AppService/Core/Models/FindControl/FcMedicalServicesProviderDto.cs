/*
 * A medical services provider entry that carries its corporation and services type both as Guid
 * keys and as nested objects, with an external id, notes and an inactive flag.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcMedicalServicesProviderDto
    {
        public FcCorporationDto Corporation { get; set; }
        public Guid CorporationUid { get; set; }
        public string ExternalID { get; set; }
        public Guid Id { get; set; }
        public bool Inactive { get; set; }
        public FcMedicalServicesTypeDto MedicalServicesType { get; set; }
        public Guid MedicalServicesTypeUid { get; set; }
        public string Notes { get; set; }
    }
}
