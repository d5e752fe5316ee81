using System;

namespace GammaData
{
    /// <summary>
    /// Base for one device firmware variant. Feed lines to ReadLine until ReadingDone is true, then
    /// export with SaveAsText or SaveAsCsv.
    /// </summary>
    public abstract class clsGammaData
    {
        /// <summary>
        /// Clears all decoded data and counters so the instance can read a new stream.
        /// </summary>
        public abstract void Reset();
        /// <summary>
        /// Reads one line from dose rate device
        /// needs to be implemented by every MC version
        /// </summary>
        /// <param name="strLine">line from device</param>
        /// <returns>true, if more data to read</returns>
        public abstract bool ReadLine(string strLine, bool blnDebug);

        /// <summary>
        /// Writes the decoded intervals as tab-separated text to the given file.
        /// </summary>
        public abstract void SaveAsText(string strFileName);
        /// <summary>
        /// Writes the decoded intervals as semicolon-separated rows to the given file.
        /// </summary>
        public abstract void SaveAsCsv(string strFileName);
        /// <summary>
        /// True, if all data has been read
        /// </summary>
        public abstract bool ReadingDone { get; }
        /// <summary>
        /// Date and time of measurement start
        /// </summary>
        public abstract DateTime StartTime { get; }
        /// <summary>
        /// MC version stored in device
        /// </summary>
        public abstract string McVersion { get; }
        /// <summary>
        /// Serial No of device
        /// </summary>
        public abstract string SerialNo { get; }
    }
}
