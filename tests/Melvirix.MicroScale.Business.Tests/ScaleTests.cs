/*
 * Tests for the Scale's PLC exchange, driven through a DeviceChannel whose register values the
 * tests set and read back. Each test builds a fresh Scale, records each completion event it raises
 * as a string in a queue, and waits for the two start-up handshakes. CallAtOnce makes two calls
 * before either one's work runs, which shows that a call made while a write is pending is dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DriverServiceEx;
using DriverServiceEx.Device;
using Melvirix.MicroScale.Business.CustomScale;
using Melvirix.MicroScale.Business.PropertyUI.DProperty;
using Xunit;

namespace Melvirix.MicroScale.Business.Tests
{
    public class ScaleTests
    {
        /// <summary>
        /// Built from MelvirixChannel.xml next to the test binaries. Tests raise and drop PLC
        /// requests through it and read the written registers with GetValue.
        /// </summary>
        private readonly DeviceChannel channel = new DeviceChannel(System.IO.Path.Combine(AppContext.BaseDirectory, "MelvirixChannel.xml"));
        private readonly Scale scale;
        private readonly ConcurrentQueue<string> events = new ConcurrentQueue<string>();

        public ScaleTests()
        {
            scale = new Scale(new SubServer(), channel);
            scale.EPCCheckScaleHandShakeOnComplete += () => events.Enqueue("CheckOn");
            scale.EPCCheckScaleHandShakeOffComplete += () => events.Enqueue("CheckOff");
            scale.EPCCalibrationScaleHandShakeOnComplete += () => events.Enqueue("CalibrationOn");
            scale.EPCCalibrationScaleHandShakeOffComplete += () => events.Enqueue("CalibrationOff");
            scale.EPCCheckScaleComplete += (no, value) => events.Enqueue("Check " + no + " " + value);
            scale.EPCCalibrationRunComplete += (no, value) => events.Enqueue("Run " + no + " " + value);
            // the handshakes are made on a background worker by the constructor
            WaitFor(() => channel.Handshakes.Count == 2);
        }

        private static void WaitFor(Func<bool> condition, int ms = 10000)
        {
            // Polls every 20 ms and fails the test once the deadline passes; the default is 10
            // seconds.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        // the calls' own tasks start on this scheduler, so none of them runs before every call is made
        private static void CallAtOnce(Action calls)
        {
            // The exclusive scheduler runs one task at a time. Tasks queued by calls therefore
            // wait until calls returns, and Wait blocks only until calls itself finishes.
            Task.Factory.StartNew(calls, CancellationToken.None, TaskCreationOptions.None, new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler).Wait();
        }

        private void WaitEvent(string name)
        {
            WaitFor(() => events.Contains(name));
        }

        [Fact]
        public void ManualMeasuringWriteAddsTheBucketsInchingLimits()
        {
            TankNotify tank = new TankNotify(3) { InchOn = 12.345m, InchOff = -1.5m };
            // the second call is made while the first write is pending: dropped
            CallAtOnce(() =>
            {
                scale.MManualMeasuringWrite(new Dictionary<int, int> { { 1, 1 }, { 4, 0 } }, tank);
                scale.MManualMeasuringWrite(new Dictionary<int, int> { { 12, 1 } }, tank);
            });

            WaitFor(() => channel.GetValue("D2703") != null);
            Thread.Sleep(300);
            // M2012 stays unset because the second call was dropped.
            Assert.Null(channel.GetValue("M2012"));
            Assert.Equal(1, channel.GetValue("M2001"));
            Assert.Equal(0, channel.GetValue("M2004"));
            // Tank 3 selects D2603 and D2703. Its limits are scaled by 100 with the fraction
            // dropped: 12.345 becomes 1234 and -1.5 becomes -150.
            Assert.Equal(1234, channel.GetValue("D2603"));
            Assert.Equal(-150, channel.GetValue("D2703"));
        }

        [Fact]
        public void ManualMeasuringWriteWritesOnlyTheSignalsUnlessKeyOneLeadsKeyFour()
        {
            TankNotify tank = new TankNotify(5) { InchOn = 1m, InchOff = 1m };
            // Key 4 is listed before key 1, so only the M signals are written and tank 5's D2605
            // and D2705 stay unset.
            scale.MManualMeasuringWrite(new Dictionary<int, int> { { 4, 1 }, { 1, 1 } }, tank);
            WaitFor(() => channel.GetValue("M2001") != null);
            // a call made while the first write is still pending is dropped, so it is made again
            WaitFor(() =>
            {
                scale.MManualMeasuringWrite(new Dictionary<int, int> { { 1, 0 }, { 12, 1 } }, tank);
                Thread.Sleep(50);
                return channel.GetValue("M2012") != null;
            });

            Assert.Equal(1, channel.GetValue("M2004"));
            // The retried call's 0 for key 1 overwrites M2001, while M2004 keeps the 1 from the
            // first call.
            Assert.Equal(0, channel.GetValue("M2001"));
            Assert.Null(channel.GetValue("D2605"));
            Assert.Null(channel.GetValue("D2705"));
        }

        [Fact]
        public void EmptyBucketHandshakeOnThenOff()
        {
            channel.RaiseRequest("EmptyBucketCheckScaleDataUpload");
            WaitFor(() => true.Equals(channel.GetValue("M3001")));
            // M3001 is already set, yet CheckOn must not arrive within the next second.
            Thread.Sleep(1000);
            Assert.DoesNotContain("CheckOn", events);
            WaitEvent("CheckOn");

            scale.MGetPLCRepuestHandshakeCheckScaleRequestOFF();
            Thread.Sleep(300);
            // The OFF call alone does not finish the handshake. CheckOff, and M3001 turning false,
            // follow only once the request is dropped.
            Assert.DoesNotContain("CheckOff", events);
            channel.DropRequest("EmptyBucketCheckScaleDataUpload");
            WaitEvent("CheckOff");
            Assert.Equal(false, channel.GetValue("M3001"));
        }

        [Fact]
        public void StationNumberReadRetriesUntilThePlcAnswers()
        {
            scale.MGetCheckScaleNo();
            Thread.Sleep(300);
            // No event is raised while D3001 is unset; once it holds 125, the read reports station
            // 12 with value 0.
            Assert.Empty(events);
            channel.SetValue("D3001", 125);
            WaitEvent("Check 12 0");
        }

        [Fact]
        public void CalibrationWriteScalesAndFloorsTheValues()
        {
            // the second call is made while the first write is pending: dropped
            CallAtOnce(() =>
            {
                scale.MManualCalibrationWrite(new Dictionary<int, double> { { 0, 1.259 }, { 1, -0.011 } });
                scale.MManualCalibrationWrite(new Dictionary<int, double> { { 0, 5 } });
            });
            WaitEvent("Run 0 0");
            Thread.Sleep(300);
            Assert.Single(events, e => e == "Run 0 0");
            // Values are scaled by 100 and floored: 1.259 gives 125 and -0.011 (-1.1) gives -2.
            Assert.Equal(125, channel.GetValue("D3100"));
            Assert.Equal(-2, channel.GetValue("D3101"));

            // 0.29 * 100 is 28.999999999999996 as a double
            scale.MManualCalibrationWrite(new Dictionary<int, double> { { 0, 0.29 } });
            WaitFor(() => events.Count(e => e == "Run 0 0") == 2);
            // Flooring that product directly would give 28; the test requires 29.
            Assert.Equal(29, channel.GetValue("D3100"));
        }

        [Fact]
        public void AutoCheckHandshakeOnThenOffAndItsRead()
        {
            channel.RaiseRequest("AutoCheckScaleDataUpload");
            WaitEvent("CalibrationOn");
            Assert.Equal(true, channel.GetValue("M3011"));
            channel.DropRequest("AutoCheckScaleDataUpload");
            scale.MGetPLCRepuestHandshakeAutoCheckScaleRequestOFF();
            WaitEvent("CalibrationOff");
            Assert.Equal(false, channel.GetValue("M3011"));

            channel.SetValue("D3102", 125);
            channel.SetValue("D3103", 1234);
            scale.MGetAutoCheckScaleNo();
            // D3102 = 125 gives station 12, and D3103 = 1234 gives 12.34.
            WaitEvent("Check 12 12.34");
        }
    }
}
