/*
 * Byte values of the LED sign frame, its instructions and its replies, plus the count of character
 * bytes.
 */
namespace QualaZo.Plugins.DorteVio.Server.Connectivity
{
    public static class LedCountDisplayProtocol
    {
        /// <summary>
        /// Number of character bytes in every frame body.
        /// </summary>
        public const ushort MessageLength = 4;

        public static class Frame
        {
            public const byte Syn = 0x16;
            public const byte Stx = 0x02;
            public const byte Etx = 0x03;
        }

        public static class Command
        {
            public const byte Full = 0x01;
            public const byte Open = 0x02;
            public const byte Closed = 0x03;
            public const byte Blank = 0x04;
            public const byte Number = 0x06;
        }

        public static class Response
        {
            public const byte No = 0x00;
            public const byte Yes = 0x01;
        }
    }
}
