/*
 * Turns stored observation values, mostly vital signs, into display strings. The FormatValue
 * overloads pick a formatter by the item's control type. Each formatter applies a numeric mask,
 * trims padding with RemoveTrailingZeros, adds unit suffixes and, when detail is asked for,
 * appends modifier names. Numbers are read from MetricValue1 as kilograms, centimeters or Celsius
 * and converted when English output is wanted. GetPound, GetOunce, GetFoot and GetInch handle the
 * carry when ounces or inches round up to a whole pound or foot. Every member is static and keeps
 * no state, and most formatters return an empty string for a zero or missing value.
 */
using System;
using System.Collections.Generic;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.Observation
{
    /// <summary>
    /// Has no instance state; every member is a constant or a static method.
    /// </summary>
    public class ObservationFormatter
    {
        /// <summary>
        /// GetWeight and GetHeight compare Modifier2Name against this same text as a literal, so a
        /// change here must be made there too.
        /// </summary>
        public const string PatientRefused = "refused";
        
        /// <summary>
        /// In .NET custom format strings '#' is an optional digit and '0' a required one. This mask
        /// prints up to three decimals with no forced zeros, e.g. 22.5 gives "22.5" and 0.5 gives
        /// ".5".
        /// </summary>
        public const string BMIMask = "####.###";
        /// <summary>
        /// Unit suffixes begin with a space so they can be appended straight after the number.
        /// </summary>
        public const string UnitOunce = " oz";
        public const string UnitPound = " lbs";
        public const string UnitKilogram = " kg";
        /// <summary>
        /// Prints at least one integer digit and exactly three decimals, rounding anything beyond;
        /// RemoveTrailingZeros then trims the padding, e.g. 72.5 becomes "72.500" and then "72.5".
        /// </summary>
        public const string MetricWeightMask = "####0.000";
        public const string EnglishPoundMask = "####0.000";
        /// <summary>
        /// One decimal of ounces matches the rounding done in GetOunce.
        /// </summary>
        public const string EnglishOzMask = "###0.0";
        
        /// <summary>
        /// The foot mark is one apostrophe and the inch mark two apostrophes, not a double quote.
        /// </summary>
        public const string UnitFeet = "'";
        public const string UnitInchs = "''";
        public const string UnitCM = " cm";
        public const string MetricCMMask = "####0.000";
        /// <summary>
        /// This mask has no decimal point, so feet print as a whole number and RemoveTrailingZeros
        /// leaves them unchanged.
        /// </summary>
        public const string EnglishFeetMask = "####0";
        public const string EnglishInchMask = "###0.000";
        
        public const string UnitCelsius = " C";
        public const string UnitFahrenheit = " F";
        /// <summary>
        /// Celsius keeps two decimals and Fahrenheit one; both are trimmed afterwards.
        /// </summary>
        public const string TemperatureCelsiusMask = "###0.00";
        public const string TemperatureFahrenheitMask = "###0.0";
        
        public const string UnitSpO2 = " %";
        /// <summary>
        /// Forces one decimal, e.g. 98 becomes "98.0" and is trimmed back to "98".
        /// </summary>
        public const string SpO2Mask = "###.0";
        
        /// <summary>
        /// Integer-only mask: 120.6 prints as "121". A zero would print as an empty string, but
        /// GetBloodPressure does not format zeros.
        /// </summary>
        public const string BPMask = "#####";
        public const string UnitmmH = " mmHg";
        
        public const string UnitBPM = " bpm";
        /// <summary>
        /// Both rates are rounded to whole numbers and share the " bpm" suffix.
        /// </summary>
        public const string BreathsPerMinMask = "####";
        public const string BeatsPerMinMask = "####";

        /// <summary>
        /// The eyeglass labels have spaces on both sides because GetEyeglassPrescription places
        /// them between fields; ADD comes last and has no trailing space.
        /// </summary>
        public const string UnitSPH = " SPH ";
        public const string UnitCYL = " CYL ";
        public const string UnitAXIS = " AXIS ";
        public const string UnitPRISM = " PRISM ";
        public const string UnitADD = " ADD";

        public const string Slash = "/";

        /// <summary>
        /// Strips zeros after a decimal point, then a bare point, e.g. "72.500" gives "72.5" and
        /// "70.000" gives "70". Only "." counts as the point. A string without one, such as "100",
        /// is returned unchanged, so zeros in whole numbers survive. The input must not be null.
        /// </summary>
        public static string RemoveTrailingZeros(string value)
        {
            int idx = value.IndexOf(".");
            if (idx >= 0)
            {
                // The Length check ends the loop on input made only of a point and zeros, e.g.
                // ".000" ends as an empty string.
                while (value.Length > 0 && value.Substring(value.Length - 1, 1) == "0")
                   value = value.Substring(0, value.Length - 1);

                if (value.Length > 0 && value.Substring(value.Length - 1, 1) == ".")
                   value = value.Substring(0, value.Length - 1);
            }
            return value;
        }
		
        /// <summary>
        /// Returns the first timestamp that is set, in the order perform, extract, result, receive,
        /// order. LastModifiedDate is the fallback and needs no HasValue check.
        /// </summary>
        public static DateTime GetDateTime(ObservationOrder observationOrder)
        {
            if (observationOrder.PerformDateTime.HasValue)
                return (DateTime)observationOrder.PerformDateTime;
            if (observationOrder.ExtractDateTime.HasValue)
                return (DateTime)observationOrder.ExtractDateTime;
            if (observationOrder.ResultDateTime.HasValue)
                return (DateTime)observationOrder.ResultDateTime;
            if (observationOrder.ReceiveDateTime.HasValue)
                return (DateTime)observationOrder.ReceiveDateTime;
            if (observationOrder.OrderDateTime.HasValue)
                return (DateTime)observationOrder.OrderDateTime;
            
            return observationOrder.LastModifiedDate;
        }

        /// <summary>
        /// Adds the growth-chart percentile text from FormattedPercent to an existing result. The
        /// input comes back unchanged when includePercent is false, the chart is null or the
        /// percentile text is empty.
        /// </summary>
        public static string AppendGrowthChartPercent(ObservationValue observationValue, string otherResults, bool includePercent, GrowthChartPercent growthChartPercent)
        {
            if (includePercent && growthChartPercent != null)
            {
                string fP = growthChartPercent.FormattedPercent(observationValue);
                if (!string.IsNullOrEmpty(fP))
                {
                    // With no prior text the percentile stands alone. Otherwise it is bracketed,
                    // e.g. "12.5 kg" becomes "12.5 kg [p]", where p is the FormattedPercent text.
                    if (string.IsNullOrEmpty(otherResults))
                        otherResults = fP;
                    else
                        otherResults += " [" + fP + "]";
                }
            }
            return otherResults;
        }

        /// <summary>
        /// Formats a batch into a map keyed by ObservationItemUid. Null entries are skipped, and a
        /// null list throws at the foreach. Two values with the same item Uid make Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        public static Dictionary<Guid, string> FormatValue(List<ObservationValue> ovList, bool metric, bool withUnit, bool withDetail)
        {
            Dictionary<Guid, string> retVal = new Dictionary<Guid, string>();
            string str;
            foreach (ObservationValue ov in ovList)
            {
                if (ov != null)
                {
                    str = FormatValue(ov, metric, withUnit, withDetail);
                    retVal.Add(ov.ObservationItemUid, str);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Turns a ReviewUnitOptions choice into flags for the five-argument overload, and always
        /// asks for both units and detail.
        /// </summary>
        public static string FormatValue(ObservationValue observationValue, bool metricEntryMode, ReviewUnitOptions reviewUnitOption = ReviewUnitOptions.Default)
        {
            // Default keeps the unit system the value was entered in.
            bool metricReviewMode = metricEntryMode;
            bool returnBothEnglishMetric = false;
            switch (reviewUnitOption)
            {
                case ReviewUnitOptions.MetricOverride:
                    metricReviewMode = true;
                    break;
                case ReviewUnitOptions.EnglishOverride:
                    metricReviewMode = false;
                    break;
                // Both mode keeps the entry system for the main text and asks the worker to append
                // the other system in parentheses.
                case ReviewUnitOptions.BothEnglishMetricOverride:
                    returnBothEnglishMetric = true;
                    break;
            }

            return FormatValue(observationValue, metricReviewMode, true, true, returnBothEnglishMetric);
        }

        public static string FormatValue(ObservationValue observationValue, bool metric, bool withUnit, bool withDetail)
        {
            return FormatValue(observationValue, metric, withUnit, withDetail, false);
        }

        /// <summary>
        /// Worker overload that dispatches on the item's control type and returns the chosen
        /// formatter's text. An empty ObservationItemUid returns an empty string without reading
        /// ObservationItem.
        /// </summary>
        public static string FormatValue(ObservationValue observationValue, bool metric, bool withUnit, bool withDetail, bool returnBothEnglishMetric)
        {
            // Modifier text is only shown together with units, so detail forces units on; the
            // per-type formatters repeat this rule.
            if (withDetail)
                withUnit = true;


            string retVal = "";
            if (observationValue.ObservationItemUid != System.Guid.Empty)
            {
                // VITAL SIGNS
                if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Blood_Pressure)
                {
                    retVal = GetBloodPressure(withUnit, withDetail, observationValue);
                }
                else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Heart_Rate)
                {
                    retVal = GetHeartRate(withUnit, withDetail, observationValue);
                }
                else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Head_Circumference)
                {
                    // Head circumference is checked for a value here because GetHeadCircumference
                    // takes a plain number rather than the observation.
                    if (observationValue.MetricValue1Null.HasValue)
                    {
                        retVal = GetHeadCircumference(metric, withUnit, (double)observationValue.MetricValue1);
                        // The second call flips metric to get the other unit system. An empty
                        // first result skips it, so no empty "()" is added.
                        if (returnBothEnglishMetric && !String.IsNullOrEmpty(retVal))
                            retVal += " (" + GetHeadCircumference(!metric, withUnit, (double)observationValue.MetricValue1) + ")";
                    }
                }
                else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Height)
                {
                    retVal = GetHeight(metric, withUnit, observationValue);
                    if (returnBothEnglishMetric && !String.IsNullOrEmpty(retVal))
                        retVal += " (" + GetHeight(!metric, withUnit, observationValue) + ")";
                }
                else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Weight)
                {
                    // Weight and temperature pass withDetail only to the first call, so modifier
                    // names appear once, after the primary unit.
                    retVal = GetWeight(metric, withUnit, withDetail, observationValue);
                    if (returnBothEnglishMetric && !String.IsNullOrEmpty(retVal))
                        retVal += " (" + GetWeight(!metric, withUnit, false, observationValue) + ")";
                }
                else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Temperature)
                {
                    retVal = GetTemperature(metric, withUnit, withDetail, observationValue);
                    if (returnBothEnglishMetric && !String.IsNullOrEmpty(retVal))
                        retVal += " (" + GetTemperature(!metric, withUnit, false, observationValue) +")";
                }
                else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_SpO2)
                {
                    retVal = GetSpO2(withUnit, withDetail, observationValue);
                }
                else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Respiratory_Rate)
                {
                    retVal = GetRespiratoryRate(withUnit, withDetail, observationValue);
                }
                else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Generic_Date)
                {
                    // The date prints in the current culture's short date form; with no date the
                    // result stays empty.
                    if (observationValue.DateTimeValueNull.HasValue)
                    {
                        retVal = observationValue.DateTimeValue.ToShortDateString();
                    }
                }

                else if (observationValue.ObservationItem.ControlTypeUid == SystemGuid.Control_Type_Eyeglass_Prescription)
                {
                    // withDetail is passed as the withLabel flag of the eyeglass and vision
                    // formatters.
                    retVal = GetEyeglassPrescription(withDetail, observationValue);
                }
                else if (observationValue.ObservationItem.ControlTypeUid == SystemGuid.Control_Type_Vision_Control)
                {
                    retVal = GetVisionControl(withDetail, observationValue);
                }

                else

                    // ALL OTHER TYPES of NUMERIC Observation
                    if (observationValue.MetricValue1Null.HasValue)
                    {
                        if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Generic_Length)
                        {
                            // Generic length is treated as centimeters and generic kilogram as
                            // kilograms, converted to inches or pounds for English output.
                            retVal = GetCentimeter(metric, withUnit, (double)observationValue.MetricValue1);
                            if (returnBothEnglishMetric && !String.IsNullOrEmpty(retVal))
                                retVal += " (" + GetCentimeter(!metric, withUnit, (double)observationValue.MetricValue1) + ")";
                        }
                        else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Generic_Kilogram)
                        {
                            retVal = GetKilogram(metric, withUnit, (double)observationValue.MetricValue1);
                            if (returnBothEnglishMetric && !String.IsNullOrEmpty(retVal))
                                retVal += " (" + GetKilogram(!metric, withUnit, (double)observationValue.MetricValue1) + ")";
                        }
                        else if (observationValue.ObservationItem.ControlTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.Control_Type_Generic_Number)
                        {
                            // Unlike most branches, a zero here yields "0", because "0" has no
                            // decimal point for RemoveTrailingZeros to act on.
                            retVal = RemoveTrailingZeros(observationValue.MetricValue1.ToString());
                        }
                        else if (observationValue.ObservationItemUid == cyviRix.Prm.BusinessObject.SystemGuid.Vital_BMI)
                        {
                            // BMI is matched on the item Uid rather than the control type, and is
                            // reached only when the control type matched none of the branches
                            // above. A nonzero MetricValue1 is formatted with BMIMask, e.g. 24.68
                            // gives "24.68".
                            if (observationValue.MetricValue1 != 0)
                            {
                                retVal = RemoveTrailingZeros(observationValue.MetricValue1.ToString(BMIMask));
                            }//Handle the bulk import of the BMI Value as String since it wont auto calculated.
                            else if (!observationValue.IsDBNullValue("ObservationValue"))
                            {
                                // When MetricValue1 is zero the stored text is parsed instead;
                                // text that does not parse, or parses to zero, leaves the result
                                // empty.
                                double bmiValue = 0;
                                if (double.TryParse(observationValue.ObservationValue, out bmiValue))
                                {
                                    if (bmiValue != 0)
                                    {
                                        retVal = RemoveTrailingZeros(bmiValue.ToString(BMIMask));
                                    }
                                }
                            }
                        }
                        else
                        {
                            retVal = RemoveTrailingZeros(observationValue.MetricValue1.ToString());
                        }
                    }
                    else if (!observationValue.IsDBNullValue("ObservationValue"))
                    {
                        // With no numeric value, the stored text is returned as it is.
                        retVal = observationValue.ObservationValue;
                    }
            }
            return retVal;
        }
        

        /// <summary>
        /// Returns the pound part from ConvertToStandardWeight, carried up by one when the ounces
        /// round to 16.0, e.g. 7 lbs 15.96 oz gives 8.
        /// </summary>
        public static double GetPound(double kilogram)
        {
            double pound = 0;
            double ounce = 0;
            cyviRix.FrameworkBO.Util.MetricConversions.ConvertToStandardWeight(kilogram, out pound, out ounce);
            // This rounding must match GetOunce and EnglishOzMask, or the pound and ounce parts
            // could disagree.
            ounce   = Math.Round(ounce, 1);
            if (ounce == 16)
            {
                pound++;
            }
            return pound;
        }
        

        /// <summary>
        /// Returns the ounce part rounded to one decimal. A rounded 16.0 becomes 0, pairing with
        /// the pound carry made in GetPound.
        /// </summary>
        public static double GetOunce(double kilogram)
        {
            double pound = 0;
            double ounce = 0;
            cyviRix.FrameworkBO.Util.MetricConversions.ConvertToStandardWeight(kilogram, out pound, out ounce);
            ounce = Math.Round(ounce, 1);
            if (ounce == 16)
            {
                pound++;
                ounce = 0;
            }
            return ounce;
        }

        /// <summary>
        /// Formats a kilogram amount, and zero returns an empty string. Metric output looks like
        /// "72.5 kg". English output gives pounds and, when nonzero, ounces, e.g. "8 lbs 4 oz";
        /// with putOuncesInFractionalPound it gives a single pound figure instead.
        /// </summary>
        public static string GetWeight(bool metric, bool withUnit, double kilogram, bool putOuncesInFractionalPound = false)
        {
            string retVal = string.Empty;
            if (kilogram != 0)
            {
                if (metric)
                {
                    retVal = RemoveTrailingZeros(kilogram.ToString(ObservationFormatter.MetricWeightMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitKilogram;
                    }
                }
                else
                {
                    if (!putOuncesInFractionalPound)
                    {
                        // GetOunce and GetPound each run the conversion and apply the same carry,
                        // so their results pair up.
                        double ounce = GetOunce(kilogram);
                        retVal = RemoveTrailingZeros(GetPound(kilogram).ToString(ObservationFormatter.EnglishPoundMask));
                        if (withUnit)
                        {
                            retVal += ObservationFormatter.UnitPound;
                        }
                        // Zero ounces are left out, so exactly 8 pounds prints as "8 lbs".
                        if (ounce != 0)
                        {
                            retVal += " " + RemoveTrailingZeros(ounce.ToString(ObservationFormatter.EnglishOzMask));
                            if (withUnit)
                            {
                                retVal += ObservationFormatter.UnitOunce;
                            }
                        }
                    }
                    else
                    {
                        // Ounces are folded in as sixteenths of a pound, e.g. 8 lbs 4 oz becomes
                        // 8.25 and prints as "8.25 lbs".
                        retVal = RemoveTrailingZeros((GetPound(kilogram) + (GetOunce(kilogram) / 16)).ToString(ObservationFormatter.EnglishPoundMask));
                        if (withUnit)
                        {
                            retVal += ObservationFormatter.UnitPound;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// A null or deleted observation gives an empty string. A "refused" Modifier2Name wins over
        /// any stored number. Otherwise a nonzero value is formatted and, with detail,
        /// Modifier1Name is appended.
        /// </summary>
        public static string GetWeight(bool metric, bool withUnit, bool withDetail, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            if (observationValue != null && !observationValue.IsDeleted)
            {
                if (withDetail)
                    withUnit = true;

                // IsDBNullValue is checked before the modifier property is read.
                if (!observationValue.IsDBNullValue("Modifier2Name") && observationValue.Modifier2Name == "refused")
                {
                    retVal = "refused";
                }
                else if (observationValue.MetricValue1Null.HasValue && observationValue.MetricValue1 != 0)
                {
                    retVal = GetWeight(metric, withUnit, (double)observationValue.MetricValue1);
                    if (withDetail && !observationValue.IsDBNullValue("Modifier1Name"))
                    {
                        retVal += " " + observationValue.Modifier1Name;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Unlike GetWeight, English output here is one decimal pound figure found by dividing by
        /// 0.45359237 kilograms per pound, e.g. 1 kg gives "2.205 lbs". Metric output uses the same
        /// three-decimal format as weight.
        /// </summary>
        public static string GetKilogram(bool metric, bool withUnit, double kilogram)
        {
            string retVal = "";
            if (kilogram != 0)
            {
                if (metric)
                {
                    retVal = RemoveTrailingZeros(kilogram.ToString(ObservationFormatter.EnglishPoundMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitKilogram;
                    }
                }
                else
                {
                    retVal = RemoveTrailingZeros((kilogram / 0.45359237).ToString(ObservationFormatter.EnglishPoundMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitPound;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the foot part from ConvertToStandardHeight, carried up by one when the inches
        /// round to 12.0.
        /// </summary>
        public static double GetFoot(double centimeter)
        {
            double foot = 0;
            double inch = 0;
            cyviRix.FrameworkBO.Util.MetricConversions.ConvertToStandardHeight(centimeter, out foot, out inch);
            inch = Math.Round(inch, 1);
            if (inch == 12)
            {
                foot++;
            }
            return foot;
        }

        /// <summary>
        /// Returns the inch part rounded to one decimal. A rounded 12.0 becomes 0, pairing with
        /// GetFoot's carry, e.g. 5 ft 11.97 in comes out as 6 ft and 0 in.
        /// </summary>
        public static double GetInch(double centimeter)
        {
            double foot = 0;
            double inch = 0;
            cyviRix.FrameworkBO.Util.MetricConversions.ConvertToStandardHeight(centimeter, out foot, out inch);
            inch = Math.Round(inch, 1);
            if (inch == 12)
            {

                foot++;
                inch = 0;
            }
            return inch;
        }

        /// <summary>
        /// Zero returns an empty string. Metric output looks like "172.5 cm". English output gives
        /// feet then, when nonzero, inches, e.g. "5' 6.5''".
        /// </summary>
        public static string GetHeight(bool metric, bool withUnit, double centimeter)
        {
            string retVal = string.Empty;
            if (centimeter != 0)
            {
                if (metric)
                {
                    retVal = RemoveTrailingZeros(centimeter.ToString(ObservationFormatter.MetricCMMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitCM;
                    }
                }
                else
                {
                    double inch = GetInch(centimeter);
                    retVal = RemoveTrailingZeros(GetFoot(centimeter).ToString(ObservationFormatter.EnglishFeetMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitFeet;
                    }
                    // A whole number of feet, such as 6 ft 0 in, prints as just "6'".
                    if (inch != 0)
                    {
                        retVal += " " + RemoveTrailingZeros(inch.ToString(ObservationFormatter.EnglishInchMask));
                        if (withUnit)
                        {
                            retVal += ObservationFormatter.UnitInchs;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Handles refused and zero values the same way as the weight overload, but has no detail
        /// text and uses withUnit as given.
        /// </summary>
        public static string GetHeight(bool metric, bool withUnit, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            if (observationValue != null && !observationValue.IsDeleted)
            {
                if (!observationValue.IsDBNullValue("Modifier2Name") && observationValue.Modifier2Name == "refused")
                {
                    retVal = "refused";
                }
                else if (observationValue.MetricValue1Null.HasValue && observationValue.MetricValue1 != 0)
                {
                    retVal = GetHeight(metric, withUnit, (double)observationValue.MetricValue1);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Used for generic lengths. English output is total inches from dividing by 2.54, e.g. 30
        /// cm gives "11.811''", not feet and inches.
        /// </summary>
        public static string GetCentimeter(bool metric, bool withUnit, double centimeter)
        {
            string retVal = string.Empty;
            if (centimeter != 0)
            {
                if (metric)
                {
                    retVal = RemoveTrailingZeros(centimeter.ToString(ObservationFormatter.MetricCMMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitCM;
                    }
                }
                else
                {
                    retVal = RemoveTrailingZeros((centimeter / 2.54).ToString(ObservationFormatter.EnglishInchMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitInchs;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Zero returns an empty string. English output converts through ConvertToFahrenheit and
        /// keeps one decimal. Metric output of 37 goes "37.00", then "37 C".
        /// </summary>
        public static string GetTemperature(bool metric, bool withUnit, double celsius)
        {
            string retVal = string.Empty;
            if (celsius != 0)
            {
                if (metric)
                {
                    retVal = RemoveTrailingZeros(celsius.ToString(ObservationFormatter.TemperatureCelsiusMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitCelsius;
                    }
                }
                else
                {
                    retVal = RemoveTrailingZeros(cyviRix.FrameworkBO.Util.MetricConversions.ConvertToFahrenheit(celsius).ToString(ObservationFormatter.TemperatureFahrenheitMask));
                    if (withUnit)
                    {
                        retVal += ObservationFormatter.UnitFahrenheit;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Unlike weight and height, this has no "refused" check; with detail it appends
        /// Modifier1Name.
        /// </summary>
        public static string GetTemperature(bool metric, bool withUnit, bool withDetail, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            if (observationValue != null && !observationValue.IsDeleted)
            {
                if (observationValue.MetricValue1Null.HasValue && observationValue.MetricValue1 != 0)
                {
                    if (withDetail)
                        withUnit = true;

                    retVal = GetTemperature(metric, withUnit, (double)observationValue.MetricValue1);
                    if (withDetail && !observationValue.IsDBNullValue("Modifier1Name"))
                    {
                        retVal += " " + observationValue.Modifier1Name;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gives the same text as GetCentimeter, built in a different order: the number is
        /// formatted and trimmed first, then the unit is added.
        /// </summary>
        public static string GetHeadCircumference(bool metric, bool withUnit, double centimeter)
        {
            string retVal = string.Empty;
            if (centimeter != 0)
            {
                if (metric)
                    retVal = centimeter.ToString(ObservationFormatter.MetricCMMask);
                else
                    retVal = ((double)(centimeter / 2.54)).ToString(ObservationFormatter.EnglishInchMask);
                retVal = RemoveTrailingZeros(retVal);
                if (withUnit)
                {
                    if (metric)
                    {
                        retVal += ObservationFormatter.UnitCM;
                    }
                    else
                    {
                        retVal += ObservationFormatter.UnitInchs;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// e.g. 98 gives "98 %" and 97.46 gives "97.5 %"; zero gives an empty string.
        /// </summary>
        public static string GetSpO2(bool withUnit, double percent)
        {
            string retVal = string.Empty;
            if (percent != 0)
            {
                retVal = RemoveTrailingZeros(percent.ToString(ObservationFormatter.SpO2Mask));
                if (withUnit)
                {
                    retVal += ObservationFormatter.UnitSpO2;
                }
            }
            return retVal;
        }

        /// <summary>
        /// With detail, Modifier1Name and then Modifier2Name are appended.
        /// </summary>
        public static string GetSpO2(bool withUnit, bool withDetail, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            if (observationValue != null && !observationValue.IsDeleted)
            {
                if (observationValue.MetricValue1Null.HasValue && observationValue.MetricValue1 != 0)
                {
                    if (withDetail)
                        withUnit = true;

                    retVal = GetSpO2(withUnit, (double)observationValue.MetricValue1);
                    if (withDetail)
                    {
                        if (!observationValue.IsDBNullValue("Modifier1Name"))
                        {
                            retVal += " " + observationValue.Modifier1Name;
                        }
                        if (!observationValue.IsDBNullValue("Modifier2Name"))
                        {
                            retVal += " " + observationValue.Modifier2Name;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Needs MetricValue1 and MetricValue2 both present and nonzero, or the result is empty.
        /// Values 120 and 80 give "120/80 mmHg"; with detail, modifier names 1, 2 and 3 follow in
        /// that order.
        /// </summary>
        public static string GetBloodPressure(bool withUnit, bool withDetail, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            if (observationValue != null && !observationValue.IsDeleted)
            {
                if (observationValue.MetricValue1Null.HasValue)
                {
                    if (observationValue.MetricValue2Null.HasValue &&
                        observationValue.MetricValue1 != 0 && observationValue.MetricValue2 != 0)
                    {
                        if (withDetail)
                            withUnit = true;

                        retVal = observationValue.MetricValue1.ToString(ObservationFormatter.BPMask)
                            + ObservationFormatter.Slash +
                            observationValue.MetricValue2.ToString(ObservationFormatter.BPMask);
                        if (withUnit)
                        {
                            retVal += ObservationFormatter.UnitmmH;
                        }
                        if (withDetail)
                        {
                            if (!observationValue.IsDBNullValue("Modifier1Name"))
                            {
                                retVal += " " + observationValue.Modifier1Name;
                            }
                            if (!observationValue.IsDBNullValue("Modifier2Name"))
                            {
                                retVal += " " + observationValue.Modifier2Name;
                            }
                            if (!observationValue.IsDBNullValue("Modifier3Name"))
                            {
                                retVal += " " + observationValue.Modifier3Name;
                            }
                        }
                    }

                }
            }
            return retVal;
        }

        /// <summary>
        /// Rounds to whole breaths, e.g. 16.6 gives "17 bpm".
        /// </summary>
        public static string GetRespiratoryRate(bool withUnit, double bpm)
        {
            string retVal = string.Empty;
            if (bpm != 0)
            {
                retVal = bpm.ToString(ObservationFormatter.BreathsPerMinMask);
                if (withUnit)
                {
                    retVal += ObservationFormatter.UnitBPM;
                }
            }
            return retVal;
        }

        public static string GetRespiratoryRate(bool withUnit, bool withDetail, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            if (observationValue != null && !observationValue.IsDeleted)
            {
                if (observationValue.MetricValue1Null.HasValue && observationValue.MetricValue1 != 0)
                {
                    if (withDetail)
                        withUnit = true;

                    retVal = GetRespiratoryRate(withUnit, (double)observationValue.MetricValue1);
                    if (withDetail && !observationValue.IsDBNullValue("Modifier1Name"))
                    {
                        retVal += " " + observationValue.Modifier1Name;
                    }
                }
            }
            return retVal;
        }

        public static string GetHeartRate(bool withUnit, double bpm)
        {
            string retVal = string.Empty;
            if (bpm != 0)
            {
                retVal = bpm.ToString(ObservationFormatter.BeatsPerMinMask);
                if (withUnit)
                {
                    retVal += ObservationFormatter.UnitBPM;
                }
            }
            return retVal;
        }

        /// <summary>
        /// With detail, modifiers are appended in the order 3, 1, 2, unlike the 1, 2, 3 order used
        /// for blood pressure.
        /// </summary>
        public static string GetHeartRate(bool withUnit, bool withDetail, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            if (observationValue != null && !observationValue.IsDeleted)
            {
                if (observationValue.MetricValue1Null.HasValue && observationValue.MetricValue1 != 0)
                {
                    if (withDetail)
                        withUnit = true;

                    retVal = GetHeartRate(withUnit, (double)observationValue.MetricValue1);
                    if (withDetail)
                    {
                        if (!observationValue.IsDBNullValue("Modifier3Name"))
                        {
                            retVal += " " + observationValue.Modifier3Name;
                        }
                        if (!observationValue.IsDBNullValue("Modifier1Name"))
                        {
                            retVal += " " + observationValue.Modifier1Name;
                        }
                        if (!observationValue.IsDBNullValue("Modifier2Name"))
                        {
                            retVal += " " + observationValue.Modifier2Name;
                        }
                    }
                }
            }
            return retVal;
        }


        /// <summary>
        /// Splits the stored text on '~' and labels fields by position: 0 SPH, 1 CYL, 2 AXIS, 3
        /// PRISM, 4 ADD. Empty fields are skipped entirely, so each label stays tied to its
        /// position, e.g. "-1.25~~90~~+2.00" with labels gives "-1.25 SPH 90 AXIS +2.00 ADD".
        /// </summary>
        public static string GetEyeglassPrescription(bool withLabel, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            //OUPUT FORMAT: SPH~CYL~AXS~PRM~ADD
            if (!observationValue.IsDBNullValue("ObservationValue"))
            {
                string[] arr = observationValue.ObservationValue.Split('~');
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].Trim().Length > 0)
                    {
                        retVal += arr[i];
                        // Without labels each field is followed by one space, which leaves a
                        // trailing space.
                        if (!withLabel)
                        {
                            retVal += " ";
                        }
                        else
                        {
                            // Fields past index 4 get no label and no separator when labels are
                            // on.
                            switch (i)
                            {
                                case 0:
                                    retVal += UnitSPH;
                                    break;
                                case 1:
                                    retVal += UnitCYL;
                                    break;
                                case 2:
                                    retVal += UnitAXIS;
                                    break;
                                case 3:
                                    retVal += UnitPRISM;
                                    break;
                                case 4:
                                    retVal += UnitADD;
                                    break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Splits the stored text on '~'. Fields 0 to 5 print as they are, in pairs joined by "/"
        /// and followed by a Left, Right or Both label. Fields 6 and 7 print "With Correction" or
        /// "Without Correction" when they equal "true". Example: "20~40~20~30~~~true" with labels
        /// gives "20/40 Left 20/30 Right With Correction ".
        /// </summary>
        public static string GetVisionControl(bool withLabel, ObservationValue observationValue)
        {
            string retVal = string.Empty;
            //OUPUT FORMAT: LFT~LFTSLASH~RT~RTSLASH~BOTH~BOTHSLASH
            if (!observationValue.IsDBNullValue("ObservationValue"))
            {
                string[] arr = observationValue.ObservationValue.Split('~');
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].Trim().Length > 0)
                    {
                        if (i < 6)
                        {
                            retVal += arr[i];

                        }
                        else
                        {
                            // A nonempty flag other than "true", or any field beyond index 7, adds
                            // only the separator that follows.
                            if (arr[i] == "true" && i == 6)
                            {
                                retVal += "With Correction";
                            }

                            if (arr[i] == "true" && i == 7)
                            {
                                retVal += "Without Correction";
                            }
                        }

                        // Fields at even indexes 0, 2 and 4 are joined to the next field by "/";
                        // every other nonempty field is followed by a space.
                        if (i == 0 || i == 2 || i == 4)
                        {
                            retVal += "/";
                        }
                        else
                        {
                            retVal += " ";
                        }

                        if (withLabel)
                        {
                            switch (i)
                            {
                                case 1:
                                    retVal += "Left ";
                                    break;
                                case 3:
                                    retVal += "Right ";
                                    break;
                                case 5:
                                    retVal += "Both ";
                                    break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }
    }
}
