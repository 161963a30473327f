/*
 * Wraps a SerialPort behind virtual Open, Write and Close members so that callers such as the LED
 * display connector can work through a replaceable type.
 */
using Light.GuardClauses;
using System.IO.Ports;

namespace QualaZo.Plugins.DorteVio.Server.Helpers
{
    public class SerialPortWrapper
    {
        private readonly SerialPort m_serialPort;

        public SerialPortWrapper(SerialPort serialPort)
        {
            m_serialPort = serialPort.MustNotBeNull();
        }

        /// <summary>
        /// Leaves m_serialPort null, so the base Open, Write and Close can only be used from a
        /// subclass that overrides them.
        /// </summary>
        public SerialPortWrapper()
        {
        }

        public virtual void Open()
        {
            m_serialPort.Open();
        }

        public virtual void Write(byte[] message)
        {
            m_serialPort.Write(message, 0, message.Length);
        }

        public virtual void Close()
        {
            m_serialPort.Close();
        }
    }
}
