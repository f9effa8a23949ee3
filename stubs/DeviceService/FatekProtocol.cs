// Stand-in for the Fatek PLC protocol library (DeviceService). The PLC is a point table in memory
// shared by all instances: a read answers each address with its value ("0" until written), a write
// stores the values and answers "0" (done) for each address. Answers come on a pool thread.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace DeviceService
{
    public enum CommandCode
    {
        读Bool,
        写Bool
    }

    public class FatekProtocolYH
    {
        private static readonly ConcurrentDictionary<string, string> points = new ConcurrentDictionary<string, string>();

        public event NetWork.ReceiveEvent.PLCRespondHandler ReadMixedDataComplete;
        public event NetWork.ReceiveEvent.PLCRespondHandler WriteMixedDataComplete;

        public void ReadMixedData(string ip, int port, int stationNo, CommandCode commandCode, string[] addresses)
        {
            Dictionary<string, string> pointValue = new Dictionary<string, string>();
            foreach (string address in addresses)
            {
                string value;
                pointValue[address] = points.TryGetValue(address, out value) ? value : "0";
            }
            Answer(ReadMixedDataComplete, pointValue);
        }

        public void WriteMixedData(string ip, int port, int stationNo, CommandCode commandCode, string[,] addressAndValue)
        {
            Dictionary<string, string> pointValue = new Dictionary<string, string>();
            for (int i = 0; i < addressAndValue.GetLength(0); i++)
            {
                points[addressAndValue[i, 0]] = addressAndValue[i, 1];
                pointValue[addressAndValue[i, 0]] = "0";
            }
            Answer(WriteMixedDataComplete, pointValue);
        }

        private void Answer(NetWork.ReceiveEvent.PLCRespondHandler handler, Dictionary<string, string> pointValue)
        {
            if (handler != null)
            {
                ThreadPool.QueueUserWorkItem(state => handler(this, pointValue));
            }
        }
    }

    public class FatekProtocol : FatekProtocolYH
    {
    }
}
