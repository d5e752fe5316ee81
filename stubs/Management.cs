// Stand-in for WMI (System.Management), compiled into ValvoRa where the OS is not Windows: Mono's
// System.Management throws NotImplementedException for searches and event watchers. It knows the
// serial ports plugged in from a folder ($VELSAVIK_PORTS, else VelsaVikPorts in the temp folder)
// holding one file a port, named after it (COM3); its first line is the port's PnP id, later lines
// belong to the serial stand-in (SerialPort.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace System.Management
{
    public class ManagementObject
    {
        private Dictionary<string, object> mdicProperties = new Dictionary<string, object>();

        internal ManagementObject(string strName, string strPnpDeviceId)
        {
            mdicProperties["Name"] = strName;
            mdicProperties["PNPDeviceID"] = strPnpDeviceId;
        }

        public object this[string strProperty]
        {
            get { return mdicProperties[strProperty]; }
        }
    }

    /// <summary>
    /// Lists the plugged-in serial ports, whatever the query asks for.
    /// </summary>
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string strScope, string strQuery)
        {
        }

        internal static string PortsFolder
        {
            get
            {
                string strFolder = Environment.GetEnvironmentVariable("VELSAVIK_PORTS");
                return string.IsNullOrEmpty(strFolder) ? Path.Combine(Path.GetTempPath(), "VelsaVikPorts") : strFolder;
            }
        }

        public List<ManagementObject> Get()
        {
            var lstObjects = new List<ManagementObject>();
            if (Directory.Exists(PortsFolder))
            {
                foreach (string strFile in Directory.GetFiles(PortsFolder))
                {
                    string strPnpDeviceId;
                    try
                    {
                        strPnpDeviceId = File.ReadAllLines(strFile)[0];
                    }
                    catch (Exception)
                    {
                        // A port file that is being written or removed is taken at the next look.
                        continue;
                    }
                    lstObjects.Add(new ManagementObject(string.Format("USB Serial Port ({0})", Path.GetFileName(strFile)), strPnpDeviceId));
                }
            }
            return lstObjects;
        }
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string strQuery)
        {
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>
    /// Raises EventArrived on a worker thread, as WMI does, when a port file comes or goes.
    /// </summary>
    public class ManagementEventWatcher
    {
        private FileSystemWatcher mWatcher;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
        }

        public void Start()
        {
            Directory.CreateDirectory(ManagementObjectSearcher.PortsFolder);
            mWatcher = new FileSystemWatcher(ManagementObjectSearcher.PortsFolder);
            FileSystemEventHandler handler = (sender, e) => ThreadPool.QueueUserWorkItem(state => RaiseEventArrived());
            // A port file is created empty and then written, so changes count as well.
            mWatcher.Created += handler;
            mWatcher.Changed += handler;
            mWatcher.Deleted += handler;
            mWatcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            if (mWatcher != null)
            {
                mWatcher.Dispose();
                mWatcher = null;
            }
        }

        private void RaiseEventArrived()
        {
            EventArrivedEventHandler handler = EventArrived;
            if (handler != null)
            {
                handler(this, new EventArrivedEventArgs());
            }
        }
    }
}
