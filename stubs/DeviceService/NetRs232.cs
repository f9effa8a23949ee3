// Stand-in for the RS232 part of the device library (DeviceService): hands on to
// System.IO.Ports.SerialPort and raises one scanned code per line received.
using System;
using System.IO.Ports;

namespace DeviceService
{
    public class NetRs232
    {
        private readonly SerialPort port;
        private string buffer = "";

        public event NetWork.ReceiveEvent.StringDataReceivedHandler DataReceived;

        public NetRs232(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            port = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
            port.DataReceived += Port_DataReceived;
        }

        public bool Open()
        {
            try
            {
                port.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Close()
        {
            port.Close();
        }

        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            buffer += port.ReadExisting();
            int end;
            while ((end = buffer.IndexOfAny(new[] { '\r', '\n' })) >= 0)
            {
                string code = buffer.Substring(0, end).Trim();
                buffer = buffer.Substring(end + 1);
                if (code.Length > 0 && DataReceived != null) DataReceived(this, code);
            }
        }
    }
}
