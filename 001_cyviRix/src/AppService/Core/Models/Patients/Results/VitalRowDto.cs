/*
 * A generic row of a vitals grid, where T is the cell type. This lets the same row shape serve
 * both the recent and the comprehensive vitals grids. Each row carries up to three optional
 * settings.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Patients.Results
{
    public class VitalRowDto<T>
    {
        public Guid ControlTypeUid { get; set; }
        public int DisplayOrder { get; set; }
        public bool HasObservationValues { get; set; }
        public string Name { get; set; }
        public Guid ObservationItemId { get; set; }
        public List<T> Observations { get; set; }
        public ObservationSettingDto Setting1 { get; set; }
        public ObservationSettingDto Setting2 { get; set; }
        public ObservationSettingDto Setting3 { get; set; }
    }
}
