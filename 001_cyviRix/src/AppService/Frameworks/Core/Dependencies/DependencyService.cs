using StructureMap;

namespace AppService.Frameworks.Core.Dependencies
{
    /// <summary>
    /// Service locator over the application's container, for entry points the container does not build. The start sets Container.
    /// </summary>
    public static class DependencyService
    {
        public static IContainer Container { get; set; }

        public static T Get<T>() => Container.GetInstance<T>();
    }
}
