/*
 * Fetches visit rows that match a saved list filter and maps each one to a visit-note DTO. The
 * filter is loaded by its uid, and its criteria become a query qualifier through VisitFilter. Its
 * XML sort and column definitions become the sort order, with VisitDate descending as the
 * fallback. A positive row count from the criteria caps the fetch at no more than 100 rows. A null
 * context is the only failure result, while an empty filter uid or an unknown filter gives an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AppService.Core.Models.Visits;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.HomeDashboard.VisitNotes
{
    public class HdVisitNotesService : IHdVisitNotesService
    {
        /// <summary>
        /// Injected converter applied to each fetched ViewVisitFilter row to build the returned
        /// DTOs.
        /// </summary>
        private readonly IAutoTypeMapper<ViewVisitFilter, VisitNoteDto> _visitNoteMapper;

        public HdVisitNotesService(IAutoTypeMapper<ViewVisitFilter, VisitNoteDto> visitNoteMapper)
        {
            _visitNoteMapper = visitNoteMapper;
        }

        /// <summary>
        /// Upper bound applied only when the filter criteria ask for a positive row count.
        /// </summary>
        private const int FETCH_LIMIT = 100;

        public CommandResult<IEnumerable<VisitNoteDto>> GetVisitNotes(ObjectContext objectContext, Guid userUid, Guid visitNotesFilterUid)
        {
            if (objectContext == null)
            {
                return CommandResult.Failure<IEnumerable<VisitNoteDto>>("ObjectContext has not been initialized.");
            }

            List<VisitNoteDto> visitNotes = new List<VisitNoteDto>();

            if (visitNotesFilterUid == Guid.Empty)
            {
                // Relies on the implicit conversion from the list to the command result type.
                return visitNotes;
            }

            ListFilterFactory f = new ListFilterFactory(objectContext);
            ListFilter filter = f.FindObject(visitNotesFilterUid);

            if (filter == null)
            {
                return visitNotes;
            }

            // count receives the row limit derived from the criteria, and only a value above zero
            // is applied below.
            DynamicQualifier dynamicQualifier = VisitFilter.GetDynamicQualiferForVisitFilter(
                filter.Criteria, userUid, out var count);

            // A null result means the filter has no usable sort, so the VisitDate descending
            // ordering is used.
            PropertyComparer[] sortOrdering = GetPropertyComparer(
                filter.Sort,
                filter.Columns) ?? new[]
                {
                    new PropertyComparer("VisitDate", SortDirection.Descending)
                };

            FetchSpecification fs = new FetchSpecification(
                ObjectContext.EntityMapFactory.GetMap(typeof(ViewVisitFilter), true)
            )
            {
                SortOrderings = sortOrdering,
                Qualifier = dynamicQualifier.Qualifer
            };

            // For example, a count of 250 becomes 100 and a count of 20 stays 20. With 0 no
            // FetchLimit is set, so every matching row is fetched.
            if (count > 0)
            {
                count = Math.Min(count, FETCH_LIMIT);
                fs.FetchLimit = count;
            }

            var results = objectContext.GetObjects<ViewVisitFilter>(fs);
            visitNotes = results.Select(x=> _visitNoteMapper.Map(x)).ToList();

            return visitNotes;
        }

        /// <summary>
        /// Turns each named child of the sort XML root into a comparer and resolves its name
        /// against the column definitions XML, first by name and then by caption. Returns null when
        /// either string is empty, the sort root has no children or no child has a name. LoadXml
        /// throws on malformed XML.
        /// </summary>
        private static PropertyComparer[] GetPropertyComparer(string sortCriteria, string sortColumns)
        {
            if (string.IsNullOrEmpty(sortCriteria) || string.IsNullOrEmpty(sortColumns))
            {
                return null;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sortCriteria);
            if (xmlDoc.FirstChild == null ||
                xmlDoc.FirstChild.ChildNodes.Count == 0)
            {
                return null;
            }

            XmlDocument sortColumnDoc = new XmlDocument();
            sortColumnDoc.LoadXml(sortColumns);
            XmlElement sortColumnRoot = sortColumnDoc.FirstChild as XmlElement;
            // The tag of the first column element is used to search for every column definition.
            string sortColumnTag = sortColumnRoot == null || sortColumnRoot.FirstChild == null ? null : sortColumnRoot.FirstChild.Name;
            List<PropertyComparer> comparers = new List<PropertyComparer>();

            foreach (XmlElement element in xmlDoc.FirstChild.ChildNodes)
            {
                string name = element.GetAttribute("name");
                if (!string.IsNullOrEmpty(name))
                {
                    if (sortColumnRoot != null && sortColumnTag != null)
                    {
                        // The leading "//" searches the whole column document, not only the root's
                        // direct children.
                        XmlElement columnDef = (XmlElement)sortColumnRoot.SelectSingleNode(
                            "//" + sortColumnTag + "[@name='" + name + "']");
                        if (columnDef == null)
                        {
                            // if the column is not found by name, try using caption
                            string caption = element.GetAttribute("caption");
                            if (!string.IsNullOrEmpty(caption))
                            {
                                columnDef = (XmlElement)sortColumnRoot.SelectSingleNode(
                                    "//" + sortColumnTag + "[@caption='" + caption + "']");
                            }
                        }

                        if (columnDef != null)
                        {
                            // A matched column definition replaces the sort entry's name with the
                            // definition's own name.
                            name = columnDef.GetAttribute("name");
                        }
                    }

                    comparers.Add(new PropertyComparer(
                        name,
                        (XmlUtil.GetAttributeValue(element, "ascending", true) ?
                            SortDirection.Ascending : SortDirection.Descending)));
                }
            }

            if (comparers.Count == 0)
            {
                // Returning null rather than an empty array lets the caller's fallback ordering
                // apply.
                return null;
            }

            return comparers.ToArray();
        }
    }
}
