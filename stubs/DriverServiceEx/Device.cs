// Stand-in for the PLC driver library DriverServiceEx and the PLC behind it: the channel is read
// from the channel file and the PLC is a table in memory, keyed by item address. The Set/Get and
// request calls play the PLC's own side, for tests and the example.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DriverServiceEx.Handshake;

namespace DriverServiceEx.Device
{
    public class Item
    {
        public int ClientHandle { get; set; }
        public string Address { get; set; }
        public object Value { get; set; }
        public double DecimalValue { get; set; }
        public int DecimalDigit { get; set; }
        public string Type { get; set; }
        public bool ResultID { get; set; }
    }

    public class DeviceGroup
    {
        public string Name { get; set; }
        public List<Item> ListItems { get; set; }
        public int TransactionID { get; set; }
    }

    public class DeviceChannel
    {
        private readonly ConcurrentDictionary<string, object> memory = new ConcurrentDictionary<string, object>();
        public Dictionary<string, DeviceGroup> Groups { get; private set; }
        /// <summary>handshake name: its PLC request address and PC receive address</summary>
        public Dictionary<string, string[]> HandshakePoints { get; private set; }
        public List<PLCRepuestHandshake> Handshakes { get; private set; }

        public DeviceChannel(string fileName)
        {
            XElement root = XElement.Load(fileName);
            Groups = root.Elements("Group").ToDictionary(g => (string)g.Attribute("Name"), g => new DeviceGroup
            {
                Name = (string)g.Attribute("Name"),
                ListItems = g.Elements("Item").Select(i => new Item
                {
                    ClientHandle = (int)i.Attribute("ClientHandle"),
                    Address = (string)i.Attribute("Address"),
                    DecimalDigit = (int?)i.Attribute("DecimalDigit") ?? 0,
                    Type = (string)i.Attribute("Type") ?? ""
                }).ToList()
            });
            HandshakePoints = root.Elements("Handshake").ToDictionary(h => (string)h.Attribute("Name"), h => new[] { (string)h.Attribute("Request"), (string)h.Attribute("Receive") });
            Handshakes = new List<PLCRepuestHandshake>();
        }

        /// <summary>PLC side: stores a value at an address</summary>
        public void SetValue(string address, object value)
        {
            memory[address] = value;
        }

        /// <summary>what the PLC holds at an address, null when nothing was stored</summary>
        public object GetValue(string address)
        {
            object value;
            return memory.TryGetValue(address, out value) ? value : null;
        }

        /// <summary>PLC side: raises the request of a handshake</summary>
        public void RaiseRequest(string handshakeName)
        {
            SetValue(HandshakePoints[handshakeName][0], true);
            foreach (PLCRepuestHandshake handshake in Handshakes.Where(h => h.Name == handshakeName))
            {
                handshake.OnRequestRaised();
            }
        }

        /// <summary>PLC side: drops the request of a handshake</summary>
        public void DropRequest(string handshakeName)
        {
            SetValue(HandshakePoints[handshakeName][0], false);
            foreach (PLCRepuestHandshake handshake in Handshakes.Where(h => h.Name == handshakeName))
            {
                handshake.OnRequestDropped();
            }
        }

        internal static void Answer<T>(T handler, System.Action<T> raise) where T : class
        {
            if (handler != null)
            {
                ThreadPool.QueueUserWorkItem(state => raise(handler));
            }
        }
    }
}
