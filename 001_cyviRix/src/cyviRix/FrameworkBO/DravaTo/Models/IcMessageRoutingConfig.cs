using System.Xml.Linq;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
  /// <summary>
  /// Pairs a routing type with the XML that describes routing for that type.
  /// </summary>
  public class IcMessageRoutingConfig
  {
    /// <summary>
    /// Gets or sets the routing type
    /// </summary>
    public IcMessageRoutingByTypeEnum RoutingByType { get; set; }

    /// <summary>
    /// Gets or sets the routing xml related to the RoutingByType
    /// </summary>
    public XDocument RoutingXDocument { get; set; } = new XDocument();
  }
}
