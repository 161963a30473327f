/*
 * Sends counts, full, open or closed states to one LED panel. It builds a frame with the shared
 * message builder, then writes it to the panel's COM port through the serial port service. Each
 * send opens the port, writes one frame and closes the port again. Send failures are logged, not
 * thrown.
 */
using Light.GuardClauses;
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Common.Core;
using QualaZo.Plugins.DorteVio.Server.Business;
using System;
using QualaZo.Plugins.DorteVio.Server.Services;

namespace QualaZo.Plugins.DorteVio.Server.Connectivity
{
    public sealed class LedCountDisplayConnector : ILedCountDisplayConnector
    {
        private readonly ILedCountDisplayMessageBuilder m_messageBuilder;
        private readonly ISerialPortService m_serialPortService;
        private readonly LoggerWrapper m_logger;

        public LedCountDisplayConnector(
            ILedCountDisplayMessageBuilder messageBuilder,
            ISerialPortService serialPortService,
            LoggerWrapper logger)
        {
            m_messageBuilder = messageBuilder;
            m_serialPortService = serialPortService;
            m_logger = logger;
        }

        /// <summary>
        /// Frame order is always StartMessage, one Display call, CloseMessage, GetBytes, because
        /// CloseMessage's checksum covers what the Display call added.
        /// </summary>
        public void SendClosed(PanelConfig panelConfig)
        {
            panelConfig.MustNotBeNull();

            SendInfo(panelConfig, BuildMessage());
            // Ends the method; the local function below is only a declaration.
            return;

            byte[] BuildMessage()
            {
                return m_messageBuilder
                    .StartMessage(panelConfig.Address)
                    .DisplayClosed()
                    .CloseMessage()
                    .GetBytes();
            }
        }

        public void SendOpen(PanelConfig panelConfig)
        {
            panelConfig.MustNotBeNull();

            SendInfo(panelConfig, BuildMessage());
            return;

            byte[] BuildMessage()
            {
                return m_messageBuilder
                    .StartMessage(panelConfig.Address)
                    .DisplayOpen()
                    .CloseMessage()
                    .GetBytes();
            }
        }

        public void SendParkingZoneInfo(ParkingZoneInfo parkingZoneInfo, PanelConfig panelConfig)
        {
            parkingZoneInfo.MustNotBeNull();
            panelConfig.MustNotBeNull();

            SendInfo(panelConfig, BuildMessage());
            return;

            byte[] BuildMessage()
            {
                byte[] message;
                var fullCompareValue = panelConfig.FullThresholdUnit == FullThresholdUnit.Percentage
                    ? parkingZoneInfo.OccupancyPercentage * 100
                    : parkingZoneInfo.OccupancyPercentage * parkingZoneInfo.Capacity;

                // At or above the panel's FullThreshold the frame carries the full command and no
                // number.
                if (fullCompareValue >= panelConfig.FullThreshold)
                {
                    message = m_messageBuilder
                        .StartMessage(panelConfig.Address)
                        .DisplayFull()
                        .CloseMessage()
                        .GetBytes();
                }
                else
                {
                    string displayText;
                    // OccupiedSpaces shows UsedSpaces, and any other behavior shows
                    // RemainingSpaces. For example, with Capacity 200 and 150 used, that is "150"
                    // or "50".
                    if (panelConfig.DisplayBehavior == DisplayBehavior.OccupiedSpaces)
                    {
                        displayText = parkingZoneInfo.UsedSpaces.ToString();
                    }
                    else
                    {
                        displayText = parkingZoneInfo.RemainingSpaces.ToString();
                    }

                    message = m_messageBuilder
                        .StartMessage(panelConfig.Address)
                        .DisplayText(displayText)
                        .CloseMessage()
                        .GetBytes();
                }

                return message;
            }
        }

        /// <summary>
        /// GetSerialPort is called outside the try, so its exceptions reach the caller, while
        /// failures from Open or Write are only logged.
        /// </summary>
        private void SendInfo(PanelConfig panelConfig, byte[] message)
        {
            var serialPort = m_serialPortService.GetSerialPort(panelConfig.ComPort);
            try
            {
                m_logger.TraceDebug("Opening serial and sending data");
                serialPort.Open();
                serialPort.Write(message);
                m_logger.TraceInformation(
                    $"Info sent to panel address {panelConfig.Address} COM{panelConfig.ComPort}");
            }
            catch (Exception e)
            {
                m_logger.TraceError(e,
                    $"Could not send data to panel address {panelConfig.Address} COM{panelConfig.ComPort}");
            }
            finally
            {
                // Runs even when Open failed, so the port is never left open after a send.
                serialPort.Close();
            }
        }
    }
}
