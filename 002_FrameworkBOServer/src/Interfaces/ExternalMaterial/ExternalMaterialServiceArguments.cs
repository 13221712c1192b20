namespace FrameworkBO.Server.Interfaces.ExternalMaterial
{
    /// <summary>
    /// Holder the external material and site settings services import statically; the argument class they pass,
    /// GetSettingArgs, lives in AppService.Core.Models.ExternalMaterial.
    /// </summary>
    public static class ExternalMaterialServiceArguments
    {
    }
}
