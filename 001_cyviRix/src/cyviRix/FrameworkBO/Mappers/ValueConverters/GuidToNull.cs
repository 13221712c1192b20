/*
 * AutoMapper value converter that turns Guid.Empty into null and passes every other Guid through.
 */
using AutoMapper;
using System;

namespace cyviRix.FrameworkBO.Mappers.ValueConverters
{
    public class GuidToNull: IValueConverter<Guid, Guid?>
    {
        public Guid? Convert(Guid source, ResolutionContext context)
        {
            return source != Guid.Empty ? source : new Guid?();
        }
    }

}
