/*
 * Supplies the serial port wrapper for a COM port number.
 */
using QualaZo.Plugins.DorteVio.Server.Helpers;

namespace QualaZo.Plugins.DorteVio.Server.Services
{
    public interface ISerialPortService
    {
        SerialPortWrapper GetSerialPort(ushort portNumber);
    }
}
