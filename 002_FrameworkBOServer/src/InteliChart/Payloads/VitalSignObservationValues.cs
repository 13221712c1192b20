/*
 * Builds the list of vital-sign DTOs for one vital-signs order from rows of a database view.
 * SetVitalSignObservationValues runs every row through nine private mappers that all append to one
 * shared list. Each mapper compares the row's ObservationItemUid with its own fixed value and
 * returns without output on a mismatch. Because the nine values differ, at most one mapper acts on
 * a row. The output order follows row order. Most values are copied as strings, while temperature
 * and weight are converted and reformatted.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Util;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class VitalSignObservationValues : IVitalSignObservationValues
    {
        /// <summary>
        /// The order uid is written into the WHERE clause as its string form and matched against
        /// VendorVitalSignsId. The connection names come from the context. When no rows match, the
        /// returned list is empty.
        /// </summary>
        public List<VitalSignObservationDto> SetVitalSignObservationValues(ObjectContext context, Guid observationOrderUid)
        {
            List<Observation_Order_Vital_Item_OutOfDate_DTO> observationValues =
                SqlHelper.SelectSingleResultSet<Observation_Order_Vital_Item_OutOfDate_DTO>(
                    $"select * from IcTransmitted_Observation_Order_Vital_Item_OutOfDate_View where VendorVitalSignsId = '{observationOrderUid}'",
                    SqlHelper.GetNames(context));

            List<VitalSignObservationDto> vitalSigns = new List<VitalSignObservationDto>();

            // The call order below decides only the mapper order, not the output, since no row can
            // satisfy two mappers.
            foreach (Observation_Order_Vital_Item_OutOfDate_DTO outOfDate in observationValues)
            {
                GetBloodPressure(vitalSigns, outOfDate);
                GetBmi(vitalSigns, outOfDate);
                GetHeightInCm(vitalSigns, outOfDate);
                GetHeartRate(vitalSigns, outOfDate);
                GetRespirationRate(vitalSigns, outOfDate);
                GetTemperatureFahrenheit(vitalSigns, outOfDate);
                GetWeightGrams(vitalSigns, outOfDate);
                GetPulseOximetry(vitalSigns, outOfDate);
                GetHeadCircumference(vitalSigns, outOfDate);
            }

            return vitalSigns;
        }

        /// <summary>
        /// One blood pressure row yields two entries: systolic from MetricValue1 and diastolic from
        /// MetricValue2. Systolic is always added first, and neither value is checked for null.
        /// </summary>
        private void GetBloodPressure(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000073")
            {
                return;
            }

            VitalSignObservationDto bloodPressureSystolic = new VitalSignObservationDto();
            VitalSignObservationDto bloodPressureDiastolic = new VitalSignObservationDto();

            bloodPressureSystolic.vitalSignObservationType = VitalSignObservationType.BPSystolic;
            bloodPressureSystolic.vitalSignObservationValue = outOfDate.MetricValue1;

            bloodPressureDiastolic.vitalSignObservationType = VitalSignObservationType.BPDiastolic;
            bloodPressureDiastolic.vitalSignObservationValue = outOfDate.MetricValue2;

            // Both entries receive the same LOINC name from the row, each in its own SystemCodeDto
            // instance. When LOINC is null or empty, VitalSignCode is left unset on both.
            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                bloodPressureSystolic.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                bloodPressureDiastolic.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(bloodPressureSystolic);
            vitalSigns.Add(bloodPressureDiastolic);
        }

        /// <summary>
        /// BMI copies MetricValue1 unchanged, so a null value still produces an entry with a null
        /// value.
        /// </summary>
        private void GetBmi(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000007")
            {
                return;
            }

            VitalSignObservationDto bmi = new VitalSignObservationDto()
            {
                vitalSignObservationType = VitalSignObservationType.BMI,
                vitalSignObservationValue = outOfDate.MetricValue1
            };

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                bmi.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(bmi);
        }

        private void GetHeightInCm(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            // Unlike BMI, a null MetricValue1 skips the row here, so no height entry is produced
            // for it.
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000071" || outOfDate.MetricValue1 == null)
            {
                return;
            }

            VitalSignObservationDto height = new VitalSignObservationDto()
            {
                vitalSignObservationType = VitalSignObservationType.HeightCentimeters,
                vitalSignObservationValue = outOfDate.MetricValue1
            };

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                height.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(height);
        }

        /// <summary>
        /// The row is mapped to the PulseRate observation type, and its value is copied as stored.
        /// </summary>
        private void GetHeartRate(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000017")
            {
                return;
            }

            VitalSignObservationDto heartRate = new VitalSignObservationDto()
            {
                vitalSignObservationType = VitalSignObservationType.PulseRate,
                vitalSignObservationValue = outOfDate.MetricValue1
            };

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                heartRate.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(heartRate);
        }

        private void GetRespirationRate(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000010")
            {
                return;
            }

            VitalSignObservationDto respirationRate = new VitalSignObservationDto()
            {
                vitalSignObservationType = VitalSignObservationType.RespirationRate,
                vitalSignObservationValue = outOfDate.MetricValue1
            };

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                respirationRate.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(respirationRate);
        }

        /// <summary>
        /// The temperature entry is built only after the value parses, so an unparsable row adds
        /// nothing.
        /// </summary>
        private void GetTemperatureFahrenheit(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000072")
            {
                return;
            }

            VitalSignObservationDto temperatureFahrenheit = new VitalSignObservationDto();

            // float.TryParse returns false for null, empty or non-numeric text, and it parses
            // using the current culture's number format.
            bool valid = float.TryParse(outOfDate.MetricValue1, out float metric1);

            if (!valid)
            {
                return; // don't fail over this, just return
            }

            // The parsed value goes through Conversions.CelsiusToFahrenheit, and its result is
            // rounded to four decimals.
            double fahrenheit = Conversions.CelsiusToFahrenheit(metric1);

            fahrenheit = (float)Math.Round(fahrenheit, 4);

            temperatureFahrenheit.vitalSignObservationType = VitalSignObservationType.TemperatureFarenheit;
            // The F4 format always writes exactly four decimals, so a result of 98.6 becomes
            // "98.6000".
            temperatureFahrenheit.vitalSignObservationValue = fahrenheit.ToString("F4");

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                temperatureFahrenheit.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(temperatureFahrenheit);
        }

        /// <summary>
        /// The row is skipped when MetricValue1 is null. Otherwise the string goes to
        /// Conversions.ToGrams, and the float result is written with four decimals, so 70000
        /// becomes "70000.0000".
        /// </summary>
        private void GetWeightGrams(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000070" || outOfDate.MetricValue1 == null)
            {
                return;
            }

            VitalSignObservationDto weightGrams = new VitalSignObservationDto();

            float grams = Conversions.ToGrams(outOfDate.MetricValue1);

            weightGrams.vitalSignObservationType = VitalSignObservationType.WeightGrams;
            weightGrams.vitalSignObservationValue = grams.ToString("F4");

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                weightGrams.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(weightGrams);
        }

        /// <summary>
        /// Pulse oximetry copies MetricValue1 unchanged, including a null value.
        /// </summary>
        private void GetPulseOximetry(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000012")
            {
                return;
            }

            VitalSignObservationDto pulseOximetry = new VitalSignObservationDto()
            {
                vitalSignObservationType = VitalSignObservationType.PulseOximetry,
                vitalSignObservationValue = outOfDate.MetricValue1
            };

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                pulseOximetry.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(pulseOximetry);
        }

        /// <summary>
        /// Head circumference is also a straight copy of MetricValue1, with no null check or unit
        /// conversion.
        /// </summary>
        private void GetHeadCircumference(List<VitalSignObservationDto> vitalSigns, Observation_Order_Vital_Item_OutOfDate_DTO outOfDate)
        {
            if (outOfDate.ObservationItemUid.ToString() != "00000000-0000-0000-7777-100000000006")
            {
                return;
            }

            VitalSignObservationDto headCircumference = new VitalSignObservationDto()
            {
                vitalSignObservationType = VitalSignObservationType.HeadOccipitalFrontalCircumference,
                vitalSignObservationValue = outOfDate.MetricValue1
            };

            if (!string.IsNullOrEmpty(outOfDate.LOINC))
            {
                headCircumference.VitalSignCode = new SystemCodeDto()
                {
                    Name = outOfDate.LOINC,
                    CodeSystemType = CodeSystemType.LOINC
                };
            }

            vitalSigns.Add(headCircumference);
        }
    }
}
