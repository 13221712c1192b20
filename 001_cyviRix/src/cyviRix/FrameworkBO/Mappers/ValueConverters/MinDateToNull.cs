/*
 * AutoMapper value converter that maps DateTime.MinValue to null and every other DateTime to a
 * nullable holding the same value.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Mappers.ValueConverters
{
    public class MinDateToNull: IValueConverter<DateTime, DateTime?>
    {
        public DateTime? Convert(DateTime source, ResolutionContext context)
        {
            return (source == DateTime.MinValue) ? null : new DateTime?(source);
        }
    }
}
