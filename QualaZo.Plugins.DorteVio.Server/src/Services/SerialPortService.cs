/*
 * Creates an unopened serial port for the given COM number, with fixed 9600 baud, 8 data bits, no
 * parity, one stop bit and 500 ms timeouts, and wraps it.
 */
using QualaZo.Plugins.DorteVio.Server.Helpers;
using System.IO.Ports;

namespace QualaZo.Plugins.DorteVio.Server.Services
{
    public class SerialPortService : ISerialPortService
    {
        public SerialPortWrapper GetSerialPort(ushort portNumber)
        {
            // The port name is built from the number, so portNumber 3 gives "COM3".
            var serialPort = new SerialPort($"COM{portNumber}")
            {
                ReadTimeout = 500,
                WriteTimeout = 500,
                BaudRate = 9600,
                Parity = Parity.None,
                DataBits = 8,
                StopBits = StopBits.One
            };

            return new SerialPortWrapper(serialPort);
        }
    }
}
