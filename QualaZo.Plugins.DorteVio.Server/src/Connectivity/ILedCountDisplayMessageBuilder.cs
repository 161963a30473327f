namespace QualaZo.Plugins.DorteVio.Server.Connectivity
{
    /// <summary>
    ///     A builder that generates instructions for LED count display.
    /// </summary>
    public interface ILedCountDisplayMessageBuilder
    {
        /// <summary>
        ///     Start the LED count display message.
        /// </summary>
        /// <param name="address">
        ///     DIP address.
        /// </param>
        ILedCountDisplayMessageBuilder StartMessage(ushort address);

        /// <summary>
        ///     Closes the LED count display message.
        /// </summary>
        ILedCountDisplayMessageBuilder CloseMessage();

        /// <summary>
        ///     Adds text message to builder.
        /// </summary>
        /// <param name="message">
        ///     Text to display maximum 4 characters.
        /// </param>
        ILedCountDisplayMessageBuilder DisplayText(string message);

        /// <summary>
        ///     Adds full display message to builder.
        /// </summary>
        ILedCountDisplayMessageBuilder DisplayFull();

        /// <summary>
        ///     Adds open display message to builder.
        /// </summary>
        ILedCountDisplayMessageBuilder DisplayOpen();

        /// <summary>
        ///     Adds closed display message to builder.
        /// </summary>
        ILedCountDisplayMessageBuilder DisplayClosed();

        /// <summary>
        ///     Adds blank display message to builder.
        /// </summary>
        ILedCountDisplayMessageBuilder DisplayBlank();

        /// <summary>
        ///     Get LED count display message bytes.
        /// </summary>
        /// <returns>
        ///     <see cref="byte"/>[] message.
        /// </returns>
        byte[] GetBytes();
    }
}
