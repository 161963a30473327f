/*
 * Checks the frames that LedCountDisplayMessageBuilder produces: a message is started for an
 * address, given one display instruction, closed and read back as bytes. It also checks that the
 * builder refuses text with a character outside its allowed set, and an address over 255.
 */
using QualaZo.Plugins.DorteVio.Server.Connectivity;

namespace QualaZo.Plugins.DorteVio.Tests;

public sealed class LedFrameTests
{
    private readonly LedCountDisplayMessageBuilder m_builder = new();

    [Theory]
    [InlineData("50", "16 16 02 01 06 00 00 00 35 30 02 03")]
    [InlineData("12345", "16 16 02 01 06 00 31 32 33 34 03 03")]
    [InlineData("FULL", "16 16 02 01 01 00 00 00 00 00 00 03")]
    [InlineData("OPEN", "16 16 02 01 02 00 00 00 00 00 03 03")]
    [InlineData("CLOSED", "16 16 02 01 03 00 00 00 00 00 02 03")]
    [InlineData("BLANK", "16 16 02 01 04 00 00 00 00 00 05 03")]
    public void Frame_HoldsTheInstruction_RightAlignedText_AndTheXorCheck(string display, string expected)
    {
        m_builder.StartMessage(1);
        _ = display switch
        {
            "FULL" => m_builder.DisplayFull(),
            "OPEN" => m_builder.DisplayOpen(),
            "CLOSED" => m_builder.DisplayClosed(),
            "BLANK" => m_builder.DisplayBlank(),
            _ => m_builder.DisplayText(display)
        };

        // For "50" the text goes right-aligned into bytes 6 to 9 as ASCII 35 30. The check byte at
        // index 10 is the XOR of bytes 3 to 9: 01^06^35^30 = 02, and for FULL, 01^01 = 00.
        Assert.Equal(expected, BitConverter.ToString(m_builder.CloseMessage().GetBytes()).Replace('-', ' '));
    }

    [Fact]
    public void DisplayText_RefusesACharacterOutsideTheAllowedSet_WithoutAddingAny()
    {
        m_builder.StartMessage(1);

        Assert.Throws<ArgumentException>(() => m_builder.DisplayText("12X4"));
        // A length of 6 means no part of "12X4" was appended, not even the allowed "12" before the
        // X.
        Assert.Equal(6, m_builder.GetBytes().Length);
    }

    [Fact]
    public void StartMessage_RefusesAnAddressOver255()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => m_builder.StartMessage(256));
    }
}
