// Stand-in for the PLC driver library DriverServiceEx: its event signatures.
using DriverServiceEx.Device;

namespace DriverServiceEx.ReceiveEvent
{
    public delegate void AsyncCompleteEventHandler(Item[] ItemValues, object requestHandle);
    public delegate void ActionCompleteEventHandler(object ActionEventArgs);
}
