namespace QualaZo.Plugins.DorteVio.Server.Converters
{
    /// <summary>
    ///     Converts <typeparamref name="TSource"/> to <typeparamref name="TDestination"/>.
    /// </summary>
    /// <typeparam name="TSource">Source to convert.</typeparam>
    /// <typeparam name="TDestination">Resulting type.</typeparam>
    public interface IConverter<TSource, TDestination> where TSource : class where TDestination : class
    {
        /// <summary>
        ///     Converts <typeparamref name="TSource"/> to <typeparamref name="TDestination"/>.
        /// </summary>
        /// <param name="source">Source to convert.</param>
        /// <returns>Converted object.</returns>
        TDestination From(TSource source);
    }
}
