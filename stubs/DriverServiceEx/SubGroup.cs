// Stand-in for the PLC driver library DriverServiceEx: a group of items, read from and written to
// the in-memory PLC of its channel; each answer comes on a pool thread.
using System.Linq;
using DriverServiceEx.Device;
using DriverServiceEx.ReceiveEvent;

namespace DriverServiceEx.ReadWrite
{
    public class SubGroup
    {
        private readonly DeviceChannel channel;
        public DeviceGroup DeviceGroup { get; private set; }
        public event AsyncCompleteEventHandler AsyncReadComplete;
        public event AsyncCompleteEventHandler AsyncWriteComplete;

        public SubGroup(DeviceChannel channel, DeviceGroup deviceGroup)
        {
            this.channel = channel;
            DeviceGroup = deviceGroup;
        }

        /// <summary>items null reads the whole group</summary>
        public void AsyncRead(Item[] items, object requestHandle)
        {
            Item[] answer = (items ?? DeviceGroup.ListItems.ToArray()).Select(i =>
            {
                Item item = Copy(i.ClientHandle);
                item.Value = item.Address == null ? null : channel.GetValue(item.Address);
                item.ResultID = item.Value != null;
                item.DecimalValue = item.ResultID ? System.Convert.ToDouble(item.Value) : 0;
                return item;
            }).ToArray();
            DeviceChannel.Answer(AsyncReadComplete, h => h(answer, requestHandle));
        }

        public void AsyncWrite(Item[] items, object requestHandle)
        {
            Item[] answer = items.Where(i => i != null).Select(i =>
            {
                Item item = Copy(i.ClientHandle);
                item.Value = i.Value;
                item.ResultID = item.Address != null;
                if (item.ResultID) channel.SetValue(item.Address, i.Value);
                return item;
            }).ToArray();
            DeviceChannel.Answer(AsyncWriteComplete, h => h(answer, requestHandle));
        }

        private Item Copy(int clientHandle)
        {
            Item def = DeviceGroup.ListItems.FirstOrDefault(v => v.ClientHandle == clientHandle) ?? new Item { ClientHandle = clientHandle };
            return new Item { ClientHandle = def.ClientHandle, Address = def.Address, DecimalDigit = def.DecimalDigit, Type = def.Type };
        }
    }
}
