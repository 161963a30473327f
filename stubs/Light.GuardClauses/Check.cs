/*
 * Stand-in for the Light.GuardClauses package, which no registry serves: only the guards the
 * project calls. Each returns its argument and hands the check on to Ardalis.GuardClauses, which
 * throws an ArgumentNullException for null and an ArgumentException for an empty value.
 */
using System.Collections;
using System.Linq;
using Ardalis.GuardClauses;

namespace Light.GuardClauses
{
    public static class Check
    {
        public static T MustNotBeNull<T>(this T parameter, string parameterName = null) where T : class
        {
            return Guard.Against.Null(parameter, parameterName ?? nameof(parameter));
        }

        public static string MustNotBeNullOrEmpty(this string parameter, string parameterName = null)
        {
            return Guard.Against.NullOrEmpty(parameter, parameterName ?? nameof(parameter));
        }

        public static TCollection MustNotBeNullOrEmpty<TCollection>(this TCollection parameter, string parameterName = null)
            where TCollection : class, IEnumerable
        {
            Guard.Against.NullOrEmpty(parameter.MustNotBeNull(parameterName).Cast<object>(), parameterName ?? nameof(parameter));
            return parameter;
        }
    }
}
