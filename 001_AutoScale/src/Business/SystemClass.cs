/*
 * Holds static state that every screen shares as one copy. It covers the device tree read from
 * Device.xml, scale settings from App.config, the live alarm list, 24 bucket lock flags, and
 * dongle status flags. Load must run before anything reads listDeviceServices, and App.OnStartup
 * calls it first. The settings fields are parsed when SystemSetting is first touched, so a missing
 * or non-numeric key throws a TypeInitializationException at that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AutoScale.Business.PropertyUI;

namespace AutoScale.Business.Common.SystemClass
{
    /// <summary>
    /// One I/O point inside a group, filled from a Device element's Title and IO_Address
    /// attributes.
    /// </summary>
    public class Device
    {
        public string Title { get; set; }
        public string IO_Address { get; set; }
    }

    public class Group
    {
        public string Name { get; set; }
        public List<Device> listDevices { get; set; }
    }

    /// <summary>
    /// One DeviceService element. Its connection attributes are kept as text except StationNo,
    /// which is parsed as an int, and listGroups holds its child groups.
    /// </summary>
    public class DeviceService
    {
        public string Name { get; set; }
        public string IP { get; set; }
        public string Port { get; set; }
        public int StationNo { get; set; }
        public List<Group> listGroups { get; set; }
    }

    /// <summary>
    /// 读取程序目录下的 Device.xml
    /// </summary>
    public class LoadDeviceXml
    {
        /// <summary>
        /// Each Load assigns a new list instead of adding to this one, so code that kept a
        /// reference to the previous list still sees the previous data.
        /// </summary>
        public static List<DeviceService> listDeviceServices = new List<DeviceService>();

        public static void Load()
        {
            // A missing Device.xml or malformed XML throws here, and App.OnStartup turns that into
            // a message box and shutdown.
            XElement root = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.xml"));
            // Missing string attributes become null. A missing StationNo throws, because the
            // explicit int conversion of an absent attribute has no default, and a non-numeric
            // StationNo throws as well. Absent Group or Device children simply give empty lists.
            listDeviceServices = root.Elements("DeviceService").Select(d => new DeviceService
            {
                Name = (string)d.Attribute("Name"),
                IP = (string)d.Attribute("IP"),
                Port = (string)d.Attribute("Port"),
                StationNo = (int)d.Attribute("StationNo"),
                listGroups = d.Elements("Group").Select(g => new Group
                {
                    Name = (string)g.Attribute("Name"),
                    listDevices = g.Elements("Device").Select(v => new Device { Title = (string)v.Attribute("Title"), IO_Address = (string)v.Attribute("IO_Address") }).ToList()
                }).ToList()
            }).ToList();
        }
    }

    public static class SystemSetting
    {
        /// <summary>
        /// ScanBarcodeCOM is null if the key is absent. For the two int.Parse fields, an absent key
        /// or a non-number throws during type initialization.
        /// </summary>
        public static string ScanBarcodeCOM = ConfigurationManager.AppSettings["ScanBarcodeCOM"];
        public static int ScaleNum = int.Parse(ConfigurationManager.AppSettings["ScaleNum"]);
        public static int EachScaleBucketNum = int.Parse(ConfigurationManager.AppSettings["EachScaleBucketNum"]);
    }

    public static class RealTimeValue
    {
        /// <summary>
        /// ObservableCollection raises change notifications, so a grid bound to it, such as
        /// ucMachineAlarm, redraws when alarms are added or removed.
        /// </summary>
        public static ObservableCollection<ErrorListNotify> AlarmLists = new ObservableCollection<ErrorListNotify>();
    }

    public static class RealTimeValue_2412
    {
        /// <summary>
        /// 料斗锁定状态(true:锁定)
        /// </summary>
        public static class RealTimeWeighing
        {
            /// <summary>
            /// The flags are fixed at 24, numbered 1 to 24, regardless of the ScaleNum and
            /// EachScaleBucketNum settings.
            /// </summary>
            public static bool BucketLocking_NO1 { get; set; }
            public static bool BucketLocking_NO2 { get; set; }
            public static bool BucketLocking_NO3 { get; set; }
            public static bool BucketLocking_NO4 { get; set; }
            public static bool BucketLocking_NO5 { get; set; }
            public static bool BucketLocking_NO6 { get; set; }
            public static bool BucketLocking_NO7 { get; set; }
            public static bool BucketLocking_NO8 { get; set; }
            public static bool BucketLocking_NO9 { get; set; }
            public static bool BucketLocking_NO10 { get; set; }
            public static bool BucketLocking_NO11 { get; set; }
            public static bool BucketLocking_NO12 { get; set; }
            public static bool BucketLocking_NO13 { get; set; }
            public static bool BucketLocking_NO14 { get; set; }
            public static bool BucketLocking_NO15 { get; set; }
            public static bool BucketLocking_NO16 { get; set; }
            public static bool BucketLocking_NO17 { get; set; }
            public static bool BucketLocking_NO18 { get; set; }
            public static bool BucketLocking_NO19 { get; set; }
            public static bool BucketLocking_NO20 { get; set; }
            public static bool BucketLocking_NO21 { get; set; }
            public static bool BucketLocking_NO22 { get; set; }
            public static bool BucketLocking_NO23 { get; set; }
            public static bool BucketLocking_NO24 { get; set; }
        }
    }
}

namespace AutoScale.Business.Common.SystemClass.RealTimeSoftDogValue
{
    public static class RealTimeSoftDogNotify
    {
        /// <summary>
        /// Plain static fields with no locking, shared by every window that reads or sets them.
        /// </summary>
        public static bool isInitLoad;
        public static bool DogLoginFail;
        public static bool isSoftDogPicShow;
        public static bool isMsgShow;
    }
}
