/*
 * Drives the Scale class from a console against a DeviceChannel loaded from MelvirixChannel.xml.
 * It subscribes to the scale's events, raises and drops the empty-bucket request, and sets a
 * station value. It then writes calibration and manual measuring data, and finally prints the raw
 * values at a list of channel addresses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DriverServiceEx;
using DriverServiceEx.Device;
using Melvirix.MicroScale.Business.CustomScale;
using Melvirix.MicroScale.Business.PropertyUI.DProperty;

// Plays the PLC's side on the driver stand-in and prints what the scale does.
DeviceChannel channel = new DeviceChannel(Path.Combine(AppContext.BaseDirectory, "MelvirixChannel.xml"));
Scale scale = new Scale(new SubServer(), channel);
// All handlers are attached before any request is raised, so no completion event fires before a
// subscriber exists.
scale.EPCCheckScaleHandShakeOnComplete += () => Console.WriteLine("event: empty-bucket handshake ON complete");
scale.EPCCheckScaleHandShakeOffComplete += () => Console.WriteLine("event: empty-bucket handshake OFF complete");
scale.EPCCheckScaleComplete += (no, value) => Console.WriteLine("event: station {0}, scale value {1}", no, value);
scale.EPCCalibrationRunComplete += (no, value) => Console.WriteLine("event: calibration values written");
// Each pause gives the background work started by Scale time to finish before the next step or the
// final printout.
Thread.Sleep(500);

Console.WriteLine("PLC: empty-bucket request ON");
channel.RaiseRequest("EmptyBucketCheckScaleDataUpload");
Thread.Sleep(2500);
Console.WriteLine("PLC: empty-bucket request OFF");
channel.DropRequest("EmptyBucketCheckScaleDataUpload");
scale.MGetPLCRepuestHandshakeCheckScaleRequestOFF();
Thread.Sleep(500);

Console.WriteLine("PLC: station number item D3001 = 125 (1 decimal digit)");
channel.SetValue("D3001", 125);
scale.MGetCheckScaleNo();
Thread.Sleep(500);

Console.WriteLine("PC: calibration values 1.259 and 2.5");
scale.MManualCalibrationWrite(new Dictionary<int, double> { { 0, 1.259 }, { 1, 2.5 } });
Thread.Sleep(500);
Console.WriteLine("PC: manual measuring keys 1 and 4 for bucket 3, InchOn 12.345, InchOff 0.5");
scale.MManualMeasuringWrite(new Dictionary<int, int> { { 1, 1 }, { 4, 1 } }, new TankNotify(3) { InchOn = 12.345m, InchOff = 0.5m });
Thread.Sleep(500);

// The values are printed as raw channel values, after every step has run.
foreach (string address in new[] { "M3001", "D3100", "D3101", "M2001", "M2004", "D2603", "D2703" })
{
    Console.WriteLine("PLC {0} = {1}", address, channel.GetValue(address));
}
