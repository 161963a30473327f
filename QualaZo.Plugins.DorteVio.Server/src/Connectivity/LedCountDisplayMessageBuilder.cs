/*
 * Builds binary frames for LED count signs in a fixed shape: SYN SYN STX address, an instruction
 * byte, a zero byte, four character bytes, an XOR check byte and ETX. A single reused buffer holds
 * the frame being built. StartMessage resets it, a Display call fills the body, CloseMessage
 * appends the check and end bytes, and GetBytes returns a copy.
 */
using Light.GuardClauses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QualaZo.Plugins.DorteVio.Server.Connectivity
{
    /// <summary>
    ///     Builds message according to the guidance sign protocol documentation.
    /// </summary>
    public sealed class LedCountDisplayMessageBuilder : ILedCountDisplayMessageBuilder
    {
        /// <summary>
        /// Every character DisplayText may send; anything else makes AsciiToByteConverter throw.
        /// </summary>
        private static readonly HashSet<char> AllowedChars = new HashSet<char>
        {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 
            ' ', 'A', 'b', 'C', 'c', 'd', 'e', 'E', 'F', 'H', 'L', 'u',
            'U', 'P', 'n', 'o', 'O', 'r'
        };

        private readonly List<byte> m_message;
        private readonly AsciiToByteConverter m_asciiToByteConverter;

        public LedCountDisplayMessageBuilder()
        {
            m_message = new List<byte>();
            m_asciiToByteConverter = new AsciiToByteConverter(AllowedChars);
        }

        public ILedCountDisplayMessageBuilder StartMessage(ushort address)
        {
            // The address must fit in the single byte written below.
            if (address > byte.MaxValue)
            {
                throw new ArgumentOutOfRangeException($"Address cannot be superior to 255");
            }

            // Clearing here lets one builder instance be reused for frame after frame.
            m_message.Clear();

            m_message.Add(LedCountDisplayProtocol.Frame.Syn);
            m_message.Add(LedCountDisplayProtocol.Frame.Syn);
            m_message.Add(LedCountDisplayProtocol.Frame.Stx);
            m_message.Add(Convert.ToByte(address));

            return this;
        }

        public ILedCountDisplayMessageBuilder CloseMessage()
        {
            // XOR of every byte after SYN SYN STX. For example, "50" at address 1 gives
            // 01^06^00^00^00^35^30 = 02, so the frame is 16 16 02 01 06 00 00 00 35 30 02 03.
            var bcc = m_message.Skip(3).Aggregate<byte, byte>(0, (current, byteValue) => (byte)(current ^ byteValue));

            m_message.Add(bcc);
            m_message.Add(LedCountDisplayProtocol.Frame.Etx);

            return this;
        }

        public ILedCountDisplayMessageBuilder DisplayText(string message)
        {
            message.MustNotBeNullOrEmpty();

            m_message.Add(LedCountDisplayProtocol.Command.Number); // Instruction
            m_message.Add(0); // Colon
            
            // Zero bytes on the left right-align short text: "50" gets two. Longer text gets no
            // padding, and Take keeps its first four characters.
            var numberOfMissingCharacters = LedCountDisplayProtocol.MessageLength - message.Length;
            if (numberOfMissingCharacters > 0)
            {
                AddEmptyBytes(numberOfMissingCharacters); // Fill missing characters
            }

            // Add message
            var messageList = message
                .Take(LedCountDisplayProtocol.MessageLength)
                .Select(c => m_asciiToByteConverter.Convert(c))
                .ToList();
            // All characters are converted before any is added, so a refused character adds none
            // of them.
            m_message.AddRange(messageList);

            return this;
        }

        public ILedCountDisplayMessageBuilder DisplayFull()
        {
            m_message.Add(LedCountDisplayProtocol.Command.Full); // Instruction
            m_message.Add(0); // Colon
            // Non-number commands still carry four zero character bytes, so every frame has the
            // same 12-byte length.
            AddEmptyBytes(LedCountDisplayProtocol.MessageLength);
            return this;
        }

        public ILedCountDisplayMessageBuilder DisplayOpen()
        {
            m_message.Add(LedCountDisplayProtocol.Command.Open); // Instruction
            m_message.Add(0); // Colon
            AddEmptyBytes(LedCountDisplayProtocol.MessageLength);
            return this;
        }

        public ILedCountDisplayMessageBuilder DisplayClosed()
        {
            m_message.Add(LedCountDisplayProtocol.Command.Closed); // Instruction
            m_message.Add(0); // Colon
            AddEmptyBytes(LedCountDisplayProtocol.MessageLength);
            return this;
        }

        public ILedCountDisplayMessageBuilder DisplayBlank()
        {
            m_message.Add(LedCountDisplayProtocol.Command.Blank); // Instruction
            m_message.Add(0); // Colon
            AddEmptyBytes(LedCountDisplayProtocol.MessageLength);
            return this;
        }

        /// <summary>
        /// ToArray returns a new array, so later builds do not change a frame already handed out.
        /// </summary>
        public byte[] GetBytes()
        {
            return m_message.ToArray();
        }

        private void AddEmptyBytes(int numberOfBytes)
        {
            for (ushort i = 0; i < numberOfBytes; i++)
            {
                m_message.Add(0);
            }
        }
    }
}
