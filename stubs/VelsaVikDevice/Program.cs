// Stand-in for the VelsaVik dose-rate counter, a console program run with mono:
//   VelsaVikDevice COM3 3 6.10 012345 memory3.hex
// (port, protocol version 2 or 3, firmware, serial number, file of the memory's record bytes in
// hex). It listens on a free loopback port and writes its port file (PnP id, TCP port) into the
// ports folder of the WMI stand-in: that plugs it in. The file goes when standard input ends or on
// Ctrl+C: that unplugs it. It answers the commands of ValvoRa as a counter does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VelsaVikDevice
{
    class Program
    {
        private static string mstrVersion;
        private static string mstrFirmware;
        private static string mstrSerial;
        private static List<byte> mlstMemory = new List<byte>();
        private static bool mblnPcMode;
        private static TimeSpan mtsClockOffset = TimeSpan.Zero;
        private static string mstrPortFile;
        private static Queue<int> mqueInput = new Queue<int>();

        static int Main(string[] args)
        {
            if (args.Length != 5 || (args[1] != "2" && args[1] != "3"))
            {
                Console.Error.WriteLine("Aufruf: VelsaVikDevice COM3 3 6.10 012345 memory.hex");
                return 2;
            }
            mstrVersion = args[1];
            mstrFirmware = args[2];
            mstrSerial = args[3];
            string strHex = string.Concat(File.ReadAllText(args[4]).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            for (int intPos = 0; intPos < strHex.Length; intPos += 2)
            {
                mlstMemory.Add(Convert.ToByte(strHex.Substring(intPos, 2), 16));
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string strFolder = Environment.GetEnvironmentVariable("VELSAVIK_PORTS");
            if (string.IsNullOrEmpty(strFolder))
            {
                strFolder = Path.Combine(Path.GetTempPath(), "VelsaVikPorts");
            }
            Directory.CreateDirectory(strFolder);
            mstrPortFile = Path.Combine(strFolder, args[0]);
            File.WriteAllText(mstrPortFile, string.Format("FTDIBUS\\VID_0403+PID_6001+GSNJR{0}\\0000\n{1}\n", mstrVersion, ((IPEndPoint)listener.LocalEndpoint).Port));
            Console.CancelKeyPress += (sender, e) => File.Delete(mstrPortFile);
            var thread = new Thread(() => Serve(listener));
            thread.IsBackground = true;
            thread.Start();
            Console.WriteLine("{0} eingesteckt: Version {1}, Firmware {2}, {3} Bytes", args[0], mstrVersion, mstrFirmware, mlstMemory.Count);

            while (Console.In.ReadLine() != null)
            {
            }
            File.Delete(mstrPortFile);
            Console.WriteLine("{0} ausgesteckt", args[0]);
            return 0;
        }

        /// <summary>
        /// Takes ValvoRa's connections one after another; PC mode and the clock last across them.
        /// </summary>
        private static void Serve(TcpListener listener)
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        mqueInput.Clear();
                        Session(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private static void Session(NetworkStream stream)
        {
            int intChar;
            while ((intChar = ReadChar(stream)) >= 0)
            {
                switch ((char)intChar)
                {
                    case 'v':
                        if (!mblnPcMode)
                            Answer(stream, "Standard");
                        else if (mstrVersion == "3")
                            Answer(stream, string.Format("Version {0} {1} {2:X}", mstrFirmware, mstrSerial, mlstMemory.Count));
                        else
                            Answer(stream, "Version " + mstrFirmware);
                        break;
                    case 'P':
                        mblnPcMode = true;
                        if (mstrVersion == "3")
                            Answer(stream, "PC-Modus");
                        break;
                    case 'b':
                        if (mblnPcMode)
                            Dump(stream);
                        break;
                    case 't':
                        SetClock(ReadChars(stream, 12), "ddMMyyHHmmss");
                        Answer(stream, "Datum und Zeit gestellt");
                        break;
                    case 'U':
                        SetClock(Clock.ToString("ddMMyy") + ReadChars(stream, 4) + "00", "ddMMyyHHmmss");
                        Answer(stream, "Zeit gestellt");
                        break;
                    case 'D':
                        SetClock(ReadChars(stream, 6) + Clock.ToString("HHmmss"), "ddMMyyHHmmss");
                        Answer(stream, "Datum gestellt");
                        break;
                    case 'z':
                        mlstMemory.Clear();
                        Console.WriteLine("Protokollspeicher gelöscht");
                        Answer(stream, "Protokollspeicher wieder frei");
                        break;
                    case 'X':
                    case 'T':
                        // X leaves PC mode on version 3, T on version 2.
                        if ((intChar == 'X') == (mstrVersion == "3"))
                            mblnPcMode = false;
                        break;
                }
            }
        }

        private static DateTime Clock
        {
            get { return DateTime.Now + mtsClockOffset; }
        }

        private static void SetClock(string strValue, string strFormat)
        {
            mtsClockOffset = DateTime.ParseExact(strValue, strFormat, CultureInfo.InvariantCulture) - DateTime.Now;
            Console.WriteLine("Uhr: {0:dd.MM.yyyy HH:mm}", Clock);
        }

        /// <summary>
        /// The protocol header, then the memory in lines of 32 bytes (version 3, the last line filled
        /// up) or 16 bytes (version 2, always 2048 bytes, filled up with 0xF5 0xF0 pairs), each line
        /// in hex with its checksum, paced as at the baud rate of the version. ESC stops it.
        /// </summary>
        private static void Dump(NetworkStream stream)
        {
            Answer(stream, "VELSAVIK Protokoll");
            var lstData = new List<byte>(mlstMemory);
            int intBytesPerLine = mstrVersion == "3" ? 32 : 16;
            while (mstrVersion == "2" && lstData.Count < 2048)
            {
                lstData.Add(0xF5);
                lstData.Add(0xF0);
            }
            while (lstData.Count % intBytesPerLine != 0)
            {
                lstData.Add(0xFF);
            }
            int intCharsPerSecond = (mstrVersion == "3" ? 9600 : 2400) / 10;
            for (int intPos = 0; intPos < lstData.Count; intPos += intBytesPerLine)
            {
                while (stream.DataAvailable)
                {
                    int intChar = stream.ReadByte();
                    if (intChar == 27)
                    {
                        Console.WriteLine("Ausgabe abgebrochen");
                        return;
                    }
                    mqueInput.Enqueue(intChar);
                }
                var sbLine = new StringBuilder();
                int intChecksum = 0;
                for (int intCnt = intPos; intCnt < intPos + intBytesPerLine; intCnt++)
                {
                    sbLine.Append(lstData[intCnt].ToString("X2"));
                    intChecksum = (intChecksum + lstData[intCnt]) % 256;
                }
                sbLine.Append(intChecksum.ToString("X2"));
                Thread.Sleep((sbLine.Length + 2) * 1000 / intCharsPerSecond);
                Answer(stream, sbLine.ToString());
            }
        }

        private static void Answer(NetworkStream stream, string strLine)
        {
            byte[] bytData = Encoding.ASCII.GetBytes(strLine + "\r\n");
            stream.Write(bytData, 0, bytData.Length);
        }

        private static int ReadChar(NetworkStream stream)
        {
            return mqueInput.Count > 0 ? mqueInput.Dequeue() : stream.ReadByte();
        }

        private static string ReadChars(NetworkStream stream, int intCount)
        {
            var sbText = new StringBuilder();
            while (sbText.Length < intCount)
            {
                int intChar = ReadChar(stream);
                if (intChar < 0)
                    throw new IOException("Verbindung getrennt");
                sbText.Append((char)intChar);
            }
            return sbText.ToString();
        }
    }
}
