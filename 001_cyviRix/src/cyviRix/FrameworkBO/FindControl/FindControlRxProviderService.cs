/*
 * Narrows the base search for an RX provider find control. When the additional parameters carry
 * CanSignRx with the value "1", only providers that are EMR providers and able to sign
 * prescriptions are matched. Results always sort by LastName ascending.
 */
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.FindControl;
using Neo.Core;
using Neo.Core.Qualifiers;
using System.Linq;
using AppService.Frameworks.Core.Mappers;

namespace cyviRix.FrameworkBO.FindControl
{
    /// <summary>
    /// Service to handle the selection of RX Provider Find Control
    /// </summary>
    public class FindControlRxProviderService : FindControlBaseService
    {
        public FindControlRxProviderService(ListFindControlBehavior findControlBehavior, IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper)
            : base(findControlBehavior, uiBehaviorMapper)
        {
        }

        protected override Neo.Core.Qualifiers.DynamicQualifier CreateSearchQualifier(ListFindControlBehavior find, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            var qua = base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto);
            // The parameter counts only when its value is exactly "1". Any other value, or no such
            // parameter, leaves the base qualifier as it is.
            var canSignRx = searchDto.AdditionalSearchParameters.AdditionalSearchParameters.FirstOrDefault(x => x.ColumnName == "CanSignRx" && x.Value == "1");
            if (canSignRx != null)
            {
                // Both conditions are appended to the base qualifier, so a provider must be an EMR
                // provider and able to sign prescriptions.
                qua.AppendCondition("BusinessObject.IsEmrProvider", DynamicQualifier.ComparisonType.EqualTo, true);
                qua.AppendCondition("BusinessObject.CanSignRx", DynamicQualifier.ComparisonType.EqualTo, true);
            }
            return qua;
        }

        /// <summary>
        /// The column configuration is ignored, and every result sorts by LastName ascending.
        /// </summary>
        protected override PropertyComparer[] SortOrders(FindControlColumnsConfigDto cols)
        {
            var sortOrders = new[]
            {
                new PropertyComparer("LastName", SortDirection.Ascending)
            };

            return sortOrders;
        }
    }
}
