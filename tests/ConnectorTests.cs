/*
 * Runs the LED count display connector with the real message builder against a recording port and
 * logger, then checks the frame it writes and the lines it logs. xUnit builds a new instance for
 * each test, so every test gets fresh fakes from the constructor. Each test sets the panel or the
 * port first and then sends once, so the port's call list and last written frame belong to that
 * single send. Zones come out of the real ParkingZoneConverter with a fixed capacity of 200.
 */
using Genetec.Sdk.Entities;
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Common.Core;
using QualaZo.Plugins.DorteVio.Server.Connectivity;
using QualaZo.Plugins.DorteVio.Server.Converters;
using QualaZo.Plugins.DorteVio.Server.Helpers;
using QualaZo.Plugins.DorteVio.Server.Services;

namespace QualaZo.Plugins.DorteVio.Tests;

/// <summary>The connector with the real message builder; only the serial port is replaced.</summary>
public sealed class ConnectorTests
{
    private readonly RecordingPort m_port = new();
    private readonly RecordingLogger m_logger = new();
    private readonly LedCountDisplayConnector m_connector;
    /// <summary>
    /// COM port 3 and address 1 reappear in the logged failure text below; the threshold of 90 is
    /// overwritten by the threshold theory.
    /// </summary>
    private readonly PanelConfig m_panel = new() { ComPort = 3, Address = 1, FullThreshold = 90 };

    public ConnectorTests()
    {
        m_connector = new LedCountDisplayConnector(new LedCountDisplayMessageBuilder(), m_port, m_logger);
    }

    [Theory]
    [InlineData("Open")]
    [InlineData("Write")]
    public void Send_LogsAFailureToOpenOrWrite_AndClosesThePort(string failingCall)
    {
        // The recorder throws an IOException from the named call, so the connector meets a failure
        // either at open time or at write time.
        m_port.FailingCall = failingCall;

        m_connector.SendOpen(m_panel);

        // The line follows the recording logger's own form, Error: message: exception message, so
        // it proves the connector names the panel address and COM port and passes the IOException
        // on.
        Assert.Contains($"Error: Could not send data to panel address 1 COM3: {failingCall} failed", m_logger.Lines);
        // Only the last call is checked: Close must still be made after Open or Write has thrown.
        Assert.Equal("Close", m_port.Calls.Last());
    }

    [Theory]
    [InlineData(DisplayBehavior.SpacesAvailable, "\0\050")]
    [InlineData(DisplayBehavior.OccupiedSpaces, "\0150")]
    public void Count_ShowsRemainingOrOccupiedSpaces(DisplayBehavior behavior, string shown)
    {
        m_panel.DisplayBehavior = behavior;

        m_connector.SendParkingZoneInfo(Zone(150), m_panel);

        // Byte 4 of the frame holds the command, and a count goes out with the number command.
        Assert.Equal(LedCountDisplayProtocol.Command.Number, m_port.Written![4]);
        // With 200 spaces and 150 vehicles, spaces available gives 50 and occupied spaces gives
        // 150. Bytes 6 to 9 hold that number right-aligned as characters padded with NUL, so
        // "\0\050" is two NULs, then '5' and '0'.
        Assert.Equal(shown, new string(m_port.Written[6..10].Select(b => (char)b).ToArray()));
    }

    [Theory]
    [InlineData(FullThresholdUnit.Percentage, 90, false)]
    [InlineData(FullThresholdUnit.Percentage, 75, true)]
    [InlineData(FullThresholdUnit.Count, 150, true)]
    [InlineData(FullThresholdUnit.Count, 151, false)]
    public void Full_IsReachedAtTheThresholdInItsOwnUnit(FullThresholdUnit unit, ushort threshold, bool full)
    {
        // The zone is 150 of 200, that is 75 percent. A percentage threshold of 90 is not reached
        // but 75 is, and a count threshold of 150 is reached but 151 is not, so reaching the
        // threshold exactly counts as full.
        m_panel.FullThresholdUnit = unit;
        m_panel.FullThreshold = threshold;

        m_connector.SendParkingZoneInfo(Zone(150), m_panel);

        Assert.Equal(full ? LedCountDisplayProtocol.Command.Full : LedCountDisplayProtocol.Command.Number, m_port.Written![4]);
    }

    /// <summary>
    /// Capacity is fixed at 200, so each test only picks the vehicle count.
    /// </summary>
    private static Server.Business.ParkingZoneInfo Zone(int vehicles)
    {
        var zone = new ParkingZone();
        zone.Occupancy.Capacity = 200;
        zone.Occupancy.Vehicles = vehicles;
        return new ParkingZoneConverter().From(zone);
    }

    /// <summary>
    /// Stands in for both the port lookup and the port. GetSerialPort gives back this same object
    /// for any number, so every open, write and close the connector makes is recorded here in
    /// order.
    /// </summary>
    private sealed class RecordingPort : SerialPortWrapper, ISerialPortService
    {
        public string? FailingCall { get; set; }
        public List<string> Calls { get; } = [];
        public byte[]? Written { get; private set; }

        public SerialPortWrapper GetSerialPort(ushort portNumber) => this;

        public override void Open() => Call("Open");

        public override void Write(byte[] message)
        {
            Call("Write");
            // Written is set only after Call returns, so a failing write leaves it unset.
            Written = message;
        }

        public override void Close() => Call("Close");

        private void Call(string name)
        {
            Calls.Add(name);
            if (name == FailingCall) throw new IOException($"{name} failed");
        }
    }

    /// <summary>
    /// Keeps each trace as a line of text. Errors take the Error: message: exception-message form
    /// that the failure test matches.
    /// </summary>
    private sealed class RecordingLogger : LoggerWrapper
    {
        public List<string> Lines { get; } = [];

        public override void TraceError(Exception exception, string? message = null) => Lines.Add($"Error: {message}: {exception.Message}");

        public override void TraceInformation(string message) => Lines.Add(message);

        public override void TraceDebug(string message) => Lines.Add(message);
    }
}
