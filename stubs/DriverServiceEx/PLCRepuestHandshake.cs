// Stand-in for the PLC driver library DriverServiceEx: a request handshake between the PLC's
// request point and the PC's receive point on the in-memory PLC; each answer comes on a pool thread.
using DriverServiceEx.Device;
using DriverServiceEx.ReceiveEvent;

namespace DriverServiceEx.Handshake
{
    public class PLCRepuestHandshake
    {
        private readonly DeviceChannel channel;
        private bool waitRequestOFF;
        public string Name { get; private set; }
        public event ActionCompleteEventHandler DeviceActionComplete;
        public event ActionCompleteEventHandler ReceiveONComplete;
        public event ActionCompleteEventHandler RequestOFFComplete;
        public event ActionCompleteEventHandler ReceiveOFFComplete;
        public event ActionCompleteEventHandler StartOFFComplete;

        public PLCRepuestHandshake(DeviceChannel channel, string name)
        {
            this.channel = channel;
            Name = name;
        }

        public void ReceiveON()
        {
            channel.SetValue(channel.HandshakePoints[Name][1], true);
            DeviceChannel.Answer(ReceiveONComplete, h => h(Name));
        }

        public void ReceiveOFF()
        {
            channel.SetValue(channel.HandshakePoints[Name][1], false);
            DeviceChannel.Answer(ReceiveOFFComplete, h => h(Name));
        }

        /// <summary>answers RequestOFFComplete once the PLC's request is down</summary>
        public void GetRequestOFF()
        {
            if (true.Equals(channel.GetValue(channel.HandshakePoints[Name][0])))
            {
                waitRequestOFF = true;
                return;
            }
            DeviceChannel.Answer(RequestOFFComplete, h => h(Name));
        }

        internal void OnRequestRaised()
        {
            DeviceChannel.Answer(DeviceActionComplete, h => h(Name));
        }

        internal void OnRequestDropped()
        {
            DeviceChannel.Answer(StartOFFComplete, h => h(Name));
            if (waitRequestOFF)
            {
                waitRequestOFF = false;
                DeviceChannel.Answer(RequestOFFComplete, h => h(Name));
            }
        }
    }
}
