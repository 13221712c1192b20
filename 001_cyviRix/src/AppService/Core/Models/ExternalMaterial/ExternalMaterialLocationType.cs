/*
 * Where external material is shown: Banner, Me, NavBar, or None.
 */
namespace AppService.Core.Models.ExternalMaterial
{
    public enum ExternalMaterialLocationType
    {
        Banner,
        Me,
        NavBar,
        None
    }
}
