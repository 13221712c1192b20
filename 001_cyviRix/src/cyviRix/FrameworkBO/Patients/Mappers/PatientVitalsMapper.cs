/*
 * Builds vitals-grid and latest-vitals DTOs from observation orders, observation items and
 * observation values. Orders that are neither deleted nor detached become columns. Each item
 * becomes a row, and its cells are found by matching item and order ids against the value list.
 * Values are then formatted through ObservationFormatter, using metric units only when the default
 * setting says so. Rows get a fixed rank and name for seven built-in vitals, with all other items
 * ranked after them, and the comprehensive variant also carries raw values, up to three modifiers
 * per cell and up to three settings per row read from the default setting's XML. The latest-vitals
 * path instead takes one value per item from a lookup built over the values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AppService.Core.Models.Patients.Results;
using AppService.Frameworks.Core.Extensions;
using FrameworkBO.Util.Observation;
using cyviRix.Prm.BusinessObject;
using Neo.Core.Util;

namespace cyviRix.FrameworkBO.Patients.Mappers
{
    /// <summary>
    /// Static class with no fields, so each mapping works only from the arguments passed in.
    /// </summary>
    public static class PatientVitalsMapper
    {
        /// <summary>
        /// Columns are built once and shared by every row, so each row holds exactly one cell per
        /// live order, even where that order recorded nothing for the item.
        /// </summary>
        public static ComprehensivePatientVitalsDto MapComprehensiveVitalsDto(ListObservationDefaultSetting obsDefaultSetting, IEnumerable<ObservationOrder> obsOrders, IEnumerable<ViewObservationItem> obsItems, IEnumerable<ObservationValue> obsValues, ObjectIndex<VitalMinMax> index)
        {
            var columns = obsOrders.Where(e => !e.IsDelete && !e.IsDetached)
                .Select(e => MapVitalColumn(e))
               .ToList();

            // Every item yields a row whether or not it has values. OrderBy is stable, so items
            // with equal ranks keep their input order; for example, two custom items without a
            // display order both rank 100 and stay in the sequence obsItems gave them.
            var rows = obsItems
                .Select(e => MapComprehensiveVitalRow(obsDefaultSetting, columns, obsValues, index, e))
                .OrderBy(e => e.DisplayOrder)
                .ToList();

            return new ComprehensivePatientVitalsDto
            {
                Columns = columns,
                Rows = rows,
            };
        }

        private static VitalRowDto<ComprehensivePatientVitalsDto.VitalObservation> MapComprehensiveVitalRow(ListObservationDefaultSetting obsDefaultSetting, IEnumerable<VitalColumnDto> columns, IEnumerable<ObservationValue> observationValues, ObjectIndex<VitalMinMax> minmaxIndex, ViewObservationItem obsItem)
        {
            // Cells are sorted newest first by column date, so a row's cell order can differ from
            // the Columns list, which keeps the input order of the orders.
            var columnCells = columns
                .Select(e => MapComprehensiveVitalCell(obsDefaultSetting, observationValues, obsItem, minmaxIndex, e))
                .OrderByDescending(e => e.Column.ObservationDateTime)
                .ToList();

            // Settings are non-null only for blood-pressure and SpO2 style items that have XML in
            // the default setting; every other row gets three nulls.
            var (setting1, setting2, setting3) = GetSettings(obsItem, obsDefaultSetting);

            // HasObservationValues is true when at least one cell has a non-blank formatted
            // description, which lets a caller tell empty rows apart.
            return new VitalRowDto<ComprehensivePatientVitalsDto.VitalObservation>
            {
                ObservationItemId = obsItem.ObservationItemUid,
                Name = GetVitalRowName(obsItem),
                DisplayOrder = ObservationCustomItemDislayOrder(obsItem),
                Observations = columnCells,
                ControlTypeUid = obsItem.ControlTypeUid,
                Setting1 = setting1,
                Setting2 = setting2,
                Setting3 = setting3,
                HasObservationValues = columnCells.Any(e => !string.IsNullOrWhiteSpace(e.FormattedDescription)),
            };
        }

        private static ComprehensivePatientVitalsDto.VitalObservation
            MapComprehensiveVitalCell(ListObservationDefaultSetting obsDefaultSetting,
                IEnumerable<ObservationValue> obsValues,
                ViewObservationItem obsItem,
                ObjectIndex<VitalMinMax> minmaxIndex,
                VitalColumnDto column)
        {
            // A null result means this order has no value for this item; every later step checks
            // obsValue for null before using it.
            var obsValue = GetObservationValueForCell(obsValues, obsItem, column);
            // A null default setting falls back to non-metric formatting.
            var isMetric = obsDefaultSetting != null && obsDefaultSetting.IsMetric;
            var unitOption = ReviewUnitOptions.Default;

            // observation output value
            var outputValue = obsValue != null ? ObservationFormatter.FormatValue(obsValue, isMetric, unitOption) : null;

            // observation modifiers value
            var (modifier1, modifier2, modifier3) = GetModifiers(obsValue);

            // Empty cells report IsInRange true, so only a recorded value outside its normal range
            // gets flagged. The raw values, string value and ids are all null when there is no
            // value.
            var columnCell = new ComprehensivePatientVitalsDto.VitalObservation
            {
                Column = column,
                FormattedDescription = outputValue,
                IsInRange = obsValue == null || obsValue.TestAgainstRange() == ObservationValue.RangeEnum.Normal,

                MetricValue1 = (double?)(obsValue?.MetricValue1Null),
                MetricValue2 = (double?)(obsValue?.MetricValue2Null),
                StringValue = obsValue?.StringValue,

                Modifier1 = modifier1,
                Modifier2 = modifier2,
                Modifier3 = modifier3,

                ObservationItemId = obsValue?.ObservationItemUid.AsNullable(),
                ObservationValueId = obsValue?.ObservationValueUid.AsNullable(),
            };
            return columnCell;
        }

        private static (ComprehensivePatientVitalsDto.ObservationModifierDto, ComprehensivePatientVitalsDto.ObservationModifierDto, ComprehensivePatientVitalsDto.ObservationModifierDto) GetModifiers(ObservationValue obsValue)
        {
            // A cell with no value carries no modifiers at all.
            if (obsValue == null)
                return (null, null, null);

            var obsValue1ModifierName = obsValue.Modifier1Name;
            var obsValue1ModifierUid = obsValue.Modifier1Uid.AsNullable();

            // A modifier object is created when either its name is non-empty or its uid has a
            // value; only when both are missing does the slot stay null.
            var modifier1 = string.IsNullOrEmpty(obsValue1ModifierName) && !obsValue1ModifierUid.HasValue ? null
                : new ComprehensivePatientVitalsDto.ObservationModifierDto
                {
                    Name = obsValue1ModifierName,
                    ModifierId = obsValue1ModifierUid,
                };

            // The second and third slots repeat the same rule independently, so slot 1 can be null
            // while slot 2 is populated.
            var obsValue2ModifierName = obsValue.Modifier2Name;
            var obsValue2ModifierUid = obsValue.Modifier2Uid.AsNullable();

            var modifier2 = string.IsNullOrEmpty(obsValue2ModifierName) && !obsValue2ModifierUid.HasValue ? null
                : new ComprehensivePatientVitalsDto.ObservationModifierDto
                {
                    Name = obsValue2ModifierName,
                    ModifierId = obsValue2ModifierUid,
                };

            var obsValue3ModifierName = obsValue.Modifier3Name;
            var obsValue3ModifierUid = obsValue.Modifier3Uid.AsNullable();

            var modifier3 = string.IsNullOrEmpty(obsValue3ModifierName) && !obsValue3ModifierUid.HasValue ? null
                : new ComprehensivePatientVitalsDto.ObservationModifierDto
                {
                    Name = obsValue3ModifierName,
                    ModifierId = obsValue3ModifierUid,
                };

            return (modifier1, modifier2, modifier3);
        }

        /// <summary>
        /// Reads up to three companion settings for a row from Control elements in the default
        /// setting's XML, choosing them by their position next to a matching control.
        /// </summary>
        private static (ObservationSettingDto, ObservationSettingDto, ObservationSettingDto) GetSettings(ViewObservationItem obsItem, ListObservationDefaultSetting obsDefaultSetting)
        {
            var additem1 = false;
            var spo2 = false;

            // Returns three nulls for a null item, for the item named exactly "Blood Pressure 1",
            // for names that neither start with "Blood Pressure" or "Sp02"/"SpO2" nor contain
            // "BP", and when there is no XML. For example, "Blood Pressure 2" continues, while
            // "Pulse" stops here.
            if (obsItem == null || obsItem.Name.Equals("Blood Pressure 1")
                || (!obsItem.Name.StartsWith("Blood Pressure") && !obsItem.Name.Contains("BP") && !obsItem.Name.StartsWith("Sp02") && !obsItem.Name.StartsWith("SpO2"))
                || obsDefaultSetting == null || obsDefaultSetting.XML_Setting == null)
            {
                return (null, null, null);
            }

            ObservationSettingDto otherSetting1 = null;
            ObservationSettingDto otherSetting2 = null;
            ObservationSettingDto otherSetting3 = null;

            // The XML is parsed again for every row that passes the guard. XmlDocument.LoadXml
            // throws an XmlException on malformed XML, and nothing here catches it.
            var doc = new XmlDocument();
            doc.LoadXml(obsDefaultSetting.XML_Setting);
            var root = doc.DocumentElement;

            // "//Control" returns every Control element anywhere in the document, in document
            // order. The index arithmetic below depends on that order, because settings are taken
            // from neighbouring entries in this list.
            var controlNodes = root.SelectNodes("//Control");
            for (var i = 0; i < controlNodes.Count; i++)
            {
                var attributes = controlNodes[i].Attributes;
                var labelAttribute = attributes.GetNamedItem("Label");
                var nameAttribute = attributes.GetNamedItem("Name");

                var labelAttributeIsNotNull = (labelAttribute != null && labelAttribute.Value != null);
                var nameAttributeIsNotNull = (nameAttribute != null && nameAttribute.Value != null);
                var nameStartsWithControlSp = nameAttributeIsNotNull && nameAttribute.Value.StartsWith("ControlSp");

                // Only controls that have a Label, or a Name starting with "ControlSp", can
                // trigger a match.
                if (labelAttributeIsNotNull || nameStartsWithControlSp)
                {
                    // A label equal to the item's LabelText takes precedence, so the SpO2 name
                    // test is tried only when the label does not match.
                    if (labelAttribute != null && labelAttribute.Value == obsItem.LabelText)
                    {
                        additem1 = true;
                    }
                    else if (obsItem.Name.StartsWith("Sp02") || obsItem.Name.StartsWith("SpO2"))
                    {
                        // For SpO2 items, a control counts only if its Name starts with
                        // "ControlSpO2" or "ControlSp02". The two spellings differ by letter O
                        // versus digit zero.
                        if (nameAttributeIsNotNull && nameAttribute.Value != null
                            && (nameAttribute.Value.StartsWith("ControlSpO2") || nameAttribute.Value.StartsWith("ControlSp02")))
                        {
                            spo2 = true;
                        }
                    }

                    if (additem1)
                    {
                        // On a label match, the three Control nodes just before it become settings
                        // 1, 2 and 3 in that order. For example, a match at index 5 reads indexes
                        // 2, 3 and 4.
                        var node = controlNodes[i - 3];
                        var element = node as XmlElement;
                        var nameValue = element.GetAttribute("Value");
                        var guidValue = element.GetAttribute("Guid");
                        var name1 = nameValue;
                        // When the Guid attribute is missing or unparsable, TryParse leaves
                        // Guid.Empty in nid1. MiscUid is assigned from nid1, while the null test
                        // uses id1.
                        System.Guid.TryParse(guidValue, out var nid1);
                        var id1 = nid1.AsNullable();

                        // A setting is emitted when it has a non-empty Value or an id, and null
                        // otherwise.
                        otherSetting1 = !string.IsNullOrEmpty(name1) || id1.HasValue
                            ? new ObservationSettingDto
                            {
                                Name = name1,
                                MiscUid = nid1,
                            }
                            : null;

                        node = controlNodes[i - 2];
                        element = node as XmlElement;
                        nameValue = element.GetAttribute("Value");
                        guidValue = element.GetAttribute("Guid");
                        var name2 = nameValue;
                        System.Guid.TryParse(guidValue, out var nid2);
                        var id2 = nid2.AsNullable();
                        otherSetting2 = !string.IsNullOrEmpty(name2) || id2.HasValue
                            ? new ObservationSettingDto
                            {
                                Name = name2,
                                MiscUid = nid2,
                            }
                            : null;

                        node = controlNodes[i - 1];
                        element = node as XmlElement;
                        nameValue = element.GetAttribute("Value");
                        guidValue = element.GetAttribute("Guid");
                        var name3 = nameValue;
                        System.Guid.TryParse(guidValue, out var nid3);
                        var id3 = nid3.AsNullable();
                        otherSetting3 = !string.IsNullOrEmpty(name3) || id3.HasValue
                            ? new ObservationSettingDto
                            {
                                Name = name3,
                                MiscUid = nid3,
                            }
                            : null;
                        // Breaking here means the first label match ends the search and its three
                        // settings are final.
                        break;
                    }
                    else if (spo2)
                    {
                        // On an SpO2 match, the Control nodes two and three positions after it
                        // become settings 1 and 2. Setting 3 is left as it was, and for example a
                        // match at index 4 reads indexes 6 and 7.
                        var node = controlNodes[i + 2];
                        var element = node as XmlElement;
                        var nameValue = element.GetAttribute("Value");
                        var guidValue = element.GetAttribute("Guid");
                        var name1 = nameValue;
                        System.Guid.TryParse(guidValue, out var nid1);
                        var id1 = nid1.AsNullable();

                        otherSetting1 = !string.IsNullOrEmpty(name1) || id1.HasValue
                            ? new ObservationSettingDto
                            {
                                Name = name1,
                                MiscUid = nid1,
                            }
                            : null;

                        // Because the SpO2 branch does not break, a later SpO2 match overwrites
                        // settings 1 and 2. A later label match then overwrites all three settings
                        // and stops the loop.
                        node = controlNodes[i + 3];
                        element = node as XmlElement;
                        nameValue = element.GetAttribute("Value");
                        guidValue = element.GetAttribute("Guid");
                        var name2 = nameValue;
                        System.Guid.TryParse(guidValue, out var nid2);
                        var id2 = nid2.AsNullable();
                        otherSetting2 = !string.IsNullOrEmpty(name2) || id2.HasValue
                            ? new ObservationSettingDto
                            {
                                Name = name2,
                                MiscUid = nid2,
                            }
                            : null;
                    }
                    
                    // Both flags are reset on every considered control, so a match applies only to
                    // the iteration that found it.
                    additem1 = false;
                    spo2 = false;
                }
            }

            // When nothing matched, all three settings are still null.
            return (otherSetting1, otherSetting2, otherSetting3);
        }

        /// <summary>
        /// Same column and row flow as the comprehensive mapping, but each cell holds only the
        /// formatted value and the range flag.
        /// </summary>
        public static RecentPatientVitalsDto MapRecentPatientVitalsDto(ListObservationDefaultSetting obsDefaultSetting, IEnumerable<ObservationOrder> obsOrders, IEnumerable<ViewObservationItem> obsItems, IEnumerable<ObservationValue> obsValues, ObjectIndex<VitalMinMax> index)
        {
            var columns = obsOrders
                .Where(e => !e.IsDelete && !e.IsDetached)
                .Select(e => MapVitalColumn(e))
                .ToList();

            var rows = obsItems
                .Select(e => MapVitalRow(obsDefaultSetting, columns, obsValues, index, e))
                .OrderBy(e => e.DisplayOrder)
                .ToList();

            return new RecentPatientVitalsDto
            {
                Columns = columns,
                Rows = rows,
            };
        }

        public static LatestVitalsDto MapLatestVitals(ListObservationDefaultSetting obsDefaultSetting, IEnumerable<ViewObservationItem> obsItems, IEnumerable<ObservationValue> obsValues)
        {
            // The lookup groups values by item id, and FirstOrDefault takes the first value for
            // each item in the order the caller passed them. So the caller's ordering decides
            // which value counts as latest, and an item with no values still maps to an entry with
            // a null value.
            var valueByItem = obsValues.ToLookup(x => x.ObservationItemUid);
            var vitalValues = obsItems
                .Select(e => { var ov = valueByItem[e.ObservationItemUid].FirstOrDefault(); return MapVitalValue(obsDefaultSetting, ov, e); })
                .OrderBy(e => e.DisplayOrder)
                .ToList();

            return new LatestVitalsDto
            {
                VitalValues = vitalValues,
            };
        }

        private static LatestVitalsDto.VitalValueDto MapVitalValue(ListObservationDefaultSetting obsDefaultSetting, ObservationValue obsValue, ViewObservationItem associatedObsItem)
        {
            // A null item produces a null entry in the list instead of a value DTO.
            if(associatedObsItem == null)
            {
                return null;
            }

            // As in the grid cells, a null default setting means non-metric formatting.
            var isMetric = null != obsDefaultSetting && obsDefaultSetting.IsMetric;
            var reviewValueRelation = ReviewUnitOptions.Default;
            var outputValue = null != obsValue ? ObservationFormatter.FormatValue(obsValue, isMetric, reviewValueRelation) : null;

            // The date prefers the order's PerformDateTime and falls back to ResultDateTime. It
            // stays null when there is no value, no order, or neither date.
            var vitalDate = obsValue?.ObservationOrder?.PerformDateTime;

            if (null == vitalDate)
            {
                vitalDate = obsValue?.ObservationOrder?.ResultDateTime;
            }

            return new LatestVitalsDto.VitalValueDto
            {
                ObservationValueId = obsValue?.ObservationValueUid,
                ObservationItemId = associatedObsItem.ObservationItemUid,
                ObservationItemName = GetVitalRowName(associatedObsItem),
                DisplayOrder = ObservationCustomItemDislayOrder(associatedObsItem),
                FormattedDescription = outputValue,
                ObservationDate = (DateTime?)vitalDate,
                ControlTypeUid = associatedObsItem.ControlTypeUid,
                IsInRange = obsValue == null || obsValue.TestAgainstRange() == ObservationValue.RangeEnum.Normal
            };
        }

        /// <summary>
        /// A column is identified by its order id, and its date comes from
        /// ObservationFormatter.GetDateTime, the same source used for its display name.
        /// </summary>
        private static VitalColumnDto MapVitalColumn(ObservationOrder observationOrder) => new VitalColumnDto
        {
            ObservationOrderId = observationOrder.ObservationOrderUid,
            ObservationDateTime = ObservationFormatter.GetDateTime(observationOrder),
            Name = GetVitalColumnName(observationOrder)
        };

        /// <summary>
        /// HasObservationValues here tests the formatted Value, because these cells carry no raw
        /// values.
        /// </summary>
        private static VitalRowDto<RecentPatientVitalsDto.VitalObservation> MapVitalRow(ListObservationDefaultSetting obsDefaultSetting, IEnumerable<VitalColumnDto> columns, IEnumerable<ObservationValue> observationValues, ObjectIndex<VitalMinMax> minmaxIndex, ViewObservationItem obsItem)
        {
            var columnCells = columns
                .Select(e => MapVitalCell(obsDefaultSetting, observationValues, obsItem, minmaxIndex, e))
                .OrderByDescending(e => e.Column.ObservationDateTime)
                .ToList();

            return new VitalRowDto<RecentPatientVitalsDto.VitalObservation>
            {
                ObservationItemId = obsItem.ObservationItemUid,
                Name = GetVitalRowName(obsItem),
                DisplayOrder = ObservationCustomItemDislayOrder(obsItem),
                Observations = columnCells,
                ControlTypeUid = obsItem.ControlTypeUid,
                HasObservationValues = columnCells.Any(e => !string.IsNullOrWhiteSpace(e.Value)),
            };
        }

        /// <summary>
        /// The same value lookup as the comprehensive cell, without raw values, modifiers or ids.
        /// </summary>
        private static RecentPatientVitalsDto.VitalObservation MapVitalCell(ListObservationDefaultSetting obsDefaultSetting, IEnumerable<ObservationValue> obsValues, ViewObservationItem obsItem, ObjectIndex<VitalMinMax> minmaxIndex, VitalColumnDto column)
        {
            var obsValue = GetObservationValueForCell(obsValues, obsItem, column);

            var isMetric = obsDefaultSetting != null && obsDefaultSetting.IsMetric;
            var relationValueTran = ReviewUnitOptions.Default;

            var outputValue = obsValue != null ? ObservationFormatter.FormatValue(obsValue, isMetric, relationValueTran) : null;

            var columnCell = new RecentPatientVitalsDto.VitalObservation
            {
                Column = column,
                Value = outputValue,
                IsInRange = obsValue == null || obsValue.TestAgainstRange() == ObservationValue.RangeEnum.Normal
            };
            return columnCell;
        }

        /// <summary>
        /// A linear scan for every cell, so a grid costs items times orders times values
        /// comparisons. If duplicates exist, the first value matching both ids wins.
        /// </summary>
        private static ObservationValue GetObservationValueForCell(IEnumerable<ObservationValue> obsValues, ViewObservationItem obsItem, VitalColumnDto column)
        {
            return obsValues.FirstOrDefault(ov => ov.ObservationItemUid == obsItem.ObservationItemUid && ov.ObservationOrderUid == column.ObservationOrderId);
        }

        /// <summary>
        /// The column label shows the date alone, and appends the time only when the order has a
        /// non-empty VisitUid. For example, an order tied to a visit shows both date and time.
        /// </summary>
        private static string GetVitalColumnName(ObservationOrder observationOrder)
        {
            var observationDateTime = ObservationFormatter.GetDateTime(observationOrder);
            // ToShortDateString and ToShortTimeString follow the current culture, so label text
            // varies with the thread culture.
            var dateTimeString = observationDateTime.ToShortDateString();

            if (observationOrder.VisitUid != Guid.Empty)
            {
                dateTimeString += $" {observationDateTime.ToShortTimeString()}";
            }

            return dateTimeString;
        }

        /// <summary>
        /// The seven built-in vitals get fixed short names. Any other item uses LabelText, then
        /// Name, then "unknown", with empty strings treated as missing.
        /// </summary>
        private static string GetVitalRowName(ViewObservationItem item)
        {
            string name;
            if (item.ObservationItemUid == SystemGuid.Vital_MetricWeight)
                name = "Weight";
            else if (item.ObservationItemUid == SystemGuid.Vital_MetricHeight)
                name = "Height";
            else if (item.ObservationItemUid == SystemGuid.Vital_BMI)
                name = "BMI";
            else if (item.ObservationItemUid == SystemGuid.Vital_MetricTemp)
                name = "Temp";
            else if (item.ObservationItemUid == SystemGuid.Vital_RR)
                name = "RR";
            else if (item.ObservationItemUid == SystemGuid.Vital_HR_Value_Sitting)
                name = "HR";
            else if (item.ObservationItemUid == SystemGuid.Vital_MetricBloodPressure1)
                name = "BP";
            else name = string.IsNullOrEmpty(item.LabelText) ? !string.IsNullOrEmpty(item.Name) ? item.Name : "unknown" : item.LabelText;
            return name;
        }

        /// <summary>
        /// This routine returns the display order for checkup observation items the sets well in a grid
        /// </summary>
        /// <param name="item">A view observation item</param>
        /// <returns>An observation item display order</returns>
        private static int ObservationCustomItemDislayOrder(ViewObservationItem item)
        {
            // The seven built-in vitals rank 1 to 7. Other items rank DisplayOrder plus 100, so a
            // DisplayOrder of 3 gives 103, and items without a display order get 100, which ties
            // with a custom item whose DisplayOrder is 0.
            var order = 0;

            if (item.ObservationItemUid == SystemGuid.Vital_MetricWeight)
                order = 1;
            else if (item.ObservationItemUid == SystemGuid.Vital_MetricHeight) order = 2;
            else if (item.ObservationItemUid == SystemGuid.Vital_BMI) order = 3;
            else if (item.ObservationItemUid == SystemGuid.Vital_MetricTemp)
                order = 4;
            else if (item.ObservationItemUid == SystemGuid.Vital_RR)
                order = 5;
            else if (item.ObservationItemUid == SystemGuid.Vital_HR_Value_Sitting)
                order = 6;
            else if (item.ObservationItemUid == SystemGuid.Vital_MetricBloodPressure1)
                order = 7;
            else if (item.DisplayOrderNull.HasValue)
                order = item.DisplayOrder + 100;
            else order = 100;

            return order;
        }
    }
}
