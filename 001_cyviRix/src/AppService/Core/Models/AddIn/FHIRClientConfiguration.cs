/*
 * Settings for a FHIR client: its URL, a Guid, a list of key/value items, and flags for patient
 * banner, patient context and visit context.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.AddIn
{
    public class FHIRClientConfiguration
    {
        public bool AllowPatientBanner { get; set; }
        public string ClientUrl { get; set; }
        public List<FHIRClientConfigurationItem> Items { get; set; }
        public bool PatientContext { get; set; }
        public Guid UId { get; set; }
        public bool VisitContext { get; set; }
    }
}
