/*
 * Adds a section break of the given kind to a TX Text Control section collection and returns the
 * section that GetItem gives right after it, throwing ArgumentNullException on a null collection.
 */
using System;

namespace cyviRix.FrameworkBO.Util
{
    using TXTextControl;

    public static class SectionExtensions
    {
        public static Section AddAndGet( this SectionCollection sectionCollection, SectionBreakKind sectionBreakKind )
        {
            if( sectionCollection == null )
            {
                throw new ArgumentNullException( nameof( sectionCollection ) );
            }

            sectionCollection.Add( sectionBreakKind );
            Section newSection = sectionCollection.GetItem();
            return newSection;
        }
    }
}
