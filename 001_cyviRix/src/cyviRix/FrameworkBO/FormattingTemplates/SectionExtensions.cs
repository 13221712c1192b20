/*
 * Adds a section break of the given kind and returns whatever GetItem gives back from the
 * collection afterwards. A null collection is rejected with ArgumentNullException.
 */
using System;
using TXTextControl;

namespace cyviRix.FrameworkBO.FormattingTemplates
{
    public static class SectionExtensions
    {
        public static Section AddAndGet(this SectionCollection sectionCollection, SectionBreakKind sectionBreakKind)
        {
            if (sectionCollection == null)
                throw new ArgumentNullException("sectionCollection");

            sectionCollection.Add(sectionBreakKind);

            var section = sectionCollection.GetItem();

            return section;
        }
    }
}
