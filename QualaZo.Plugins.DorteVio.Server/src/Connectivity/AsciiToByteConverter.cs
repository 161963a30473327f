/*
 * Turns single characters into bytes for LED display text, and refuses any character outside a
 * fixed whitelist supplied at construction.
 */
using Light.GuardClauses;
using System;
using System.Collections.Generic;

namespace QualaZo.Plugins.DorteVio.Server.Connectivity
{
    /// <summary>
    ///     Converts ASCII values <see cref="char"/> into byte.
    /// </summary>
    public sealed class AsciiToByteConverter
    {
        /// <summary>
        ///     Allowed characters for <see cref="LedCountDisplayMessageBuilder.DisplayText"/>.
        /// </summary>
        private readonly HashSet<char> m_allowedCharacters;

        /// <summary>
        ///     Instantiates a new instance of <see cref="AsciiToByteConverter"/>.
        /// </summary>
        /// <param name="allowedCharacters">
        ///     Allowed characters.
        /// </param>
        public AsciiToByteConverter(HashSet<char> allowedCharacters)
        {
            // A null or empty set is rejected here, so every later Convert call checks against at
            // least one character.
            m_allowedCharacters = allowedCharacters.MustNotBeNullOrEmpty();
        }

        /// <summary>
        ///     Converts <see cref="char"/> to <see cref="byte"/>.
        /// </summary>
        /// <param name="character">
        ///     Character to send.
        /// </param>
        /// <returns>
        ///     <paramref name="character"/> parsed as <see cref="byte"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        ///     If <paramref name="character"/> is not allowed.
        /// </exception>
        public byte Convert(char character)
        {
            // The check is case-sensitive. With the builder's set, 'b' passes but 'B' throws.
            if (!m_allowedCharacters.Contains(character))
            {
                throw new ArgumentException($"The character {character} is not allowed.");
            }

            // Gives the character's code as a byte. For example, '7' becomes 0x37.
            return System.Convert.ToByte(character);
        }
    }
}
