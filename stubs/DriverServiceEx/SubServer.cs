// Stand-in for the PLC driver library DriverServiceEx: the server that opens groups and
// handshakes on a device channel. Not the real driver.
using DriverServiceEx.Device;
using DriverServiceEx.Handshake;
using DriverServiceEx.ReadWrite;

namespace DriverServiceEx
{
    public class SubServer
    {
        public SubGroup CreateGroup(DeviceChannel channel, string name)
        {
            return new SubGroup(channel, channel.Groups[name]);
        }

        public PLCRepuestHandshake CreatePLCRepuestHandshake(DeviceChannel channel, string name)
        {
            PLCRepuestHandshake handshake = new PLCRepuestHandshake(channel, name);
            channel.Handshakes.Add(handshake);
            return handshake;
        }
    }
}
