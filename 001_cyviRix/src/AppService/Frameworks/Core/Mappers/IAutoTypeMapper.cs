namespace AppService.Frameworks.Core.Mappers
{
    /// <summary>
    /// Maps one source type to one target type.
    /// </summary>
    public interface IAutoTypeMapper<TSource, TTarget>
    {
        TTarget Map(TSource source);

        TTarget Map(TSource source, TTarget destination);
    }
}
