// Stand-in for the device library (DeviceService): its event signatures.
using System.Collections.Generic;

namespace DeviceService.NetWork.ReceiveEvent
{
    public delegate void PLCRespondHandler(object sender, Dictionary<string, string> pointValue);
    public delegate void StringDataReceivedHandler(object sender, string data);
}
