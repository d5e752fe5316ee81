// Stand-in for the serial link (System.IO.Ports.SerialPort), compiled into ValvoRa where the OS is
// not Windows: Mono's SerialPort never raises DataReceived and cannot open a pseudo-terminal. Open
// reads the port file of PortName in the ports folder of the WMI stand-in (Management.cs) and
// connects to the counter stand-in (VelsaVikDevice) at 127.0.0.1 on the TCP port of its second
// line. Bytes are handed on as DataReceived as they arrive, several at once when they come together,
// as from a serial line. A port file without a TCP port is a port with nothing attached: it opens,
// writes go nowhere and nothing arrives.
using System.ComponentModel;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    public class SerialDataReceivedEventArgs : EventArgs
    {
        private SerialData mEventType;

        public SerialDataReceivedEventArgs(SerialData eventType)
        {
            mEventType = eventType;
        }

        public SerialData EventType
        {
            get { return mEventType; }
        }
    }

    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    public class SerialPort : Component
    {
        private bool mblnOpen;
        private TcpClient mClient;
        private NetworkStream mStream;
        private StringBuilder msbReceived = new StringBuilder();

        public event SerialDataReceivedEventHandler DataReceived;

        // A socket has no framing or parity errors, so this is never raised.
#pragma warning disable 67
        public event SerialErrorReceivedEventHandler ErrorReceived;
#pragma warning restore 67

        public SerialPort(IContainer container)
        {
            container.Add(this);
        }

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Handshake { get; set; }
        public string NewLine { get; set; }
        public int ReadBufferSize { get; set; }
        public int WriteBufferSize { get; set; }

        public bool IsOpen
        {
            get { return mblnOpen; }
        }

        public void Open()
        {
            string strPortFile = Path.Combine(ManagementObjectSearcher.PortsFolder, PortName);
            if (!File.Exists(strPortFile))
            {
                throw new IOException(string.Format("The port '{0}' does not exist.", PortName));
            }
            string[] astrLines = File.ReadAllLines(strPortFile);
            if (astrLines.Length > 1 && astrLines[1].Trim().Length > 0)
            {
                var client = new TcpClient();
                client.Connect(IPAddress.Loopback, int.Parse(astrLines[1]));
                mClient = client;
                mStream = client.GetStream();
                var thread = new Thread(ReadLoop);
                thread.IsBackground = true;
                thread.Start(mStream);
            }
            mblnOpen = true;
        }

        public void Close()
        {
            mblnOpen = false;
            if (mClient != null)
            {
                mClient.Close();
                mClient = null;
                mStream = null;
            }
        }

        public void Write(string strText)
        {
            byte[] bytData = Encoding.ASCII.GetBytes(strText);
            Write(bytData, 0, bytData.Length);
        }

        public void Write(byte[] bytData, int intOffset, int intCount)
        {
            if (!mblnOpen)
            {
                throw new InvalidOperationException("The port is closed.");
            }
            if (mStream != null)
            {
                mStream.Write(bytData, intOffset, intCount);
            }
        }

        public string ReadExisting()
        {
            lock (msbReceived)
            {
                string strText = msbReceived.ToString();
                msbReceived.Length = 0;
                return strText;
            }
        }

        public void DiscardInBuffer()
        {
            lock (msbReceived)
            {
                msbReceived.Length = 0;
            }
        }

        public void DiscardOutBuffer()
        {
            // Writes go out at once; nothing waits to be sent.
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        private void ReadLoop(object objStream)
        {
            var stream = (NetworkStream)objStream;
            var bytData = new byte[4096];
            int intCount;
            try
            {
                while ((intCount = stream.Read(bytData, 0, bytData.Length)) > 0)
                {
                    lock (msbReceived)
                    {
                        for (int intPos = 0; intPos < intCount; intPos++)
                        {
                            msbReceived.Append((char)bytData[intPos]);
                        }
                    }
                    SerialDataReceivedEventHandler handler = DataReceived;
                    if (handler != null)
                    {
                        handler(this, new SerialDataReceivedEventArgs(SerialData.Chars));
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
