using System;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;

namespace GammaData
{
    public class clsGammaDataV3 : clsGammaData
    {
        #region Private Klassenvariablen
        private List<clsTimestamp> mlstTimeStamp = new List<clsTimestamp>();
        private DataTypes menuDataTypes;
        private string mstrData = string.Empty;
        private clsTimestamp mCurTimeStamp;
        private int mintBytesRead;
        private int mintBytesToRead;
        private string mstrVersion = string.Empty;
        private string mstrSerial = string.Empty;
        private string mstrLastIntervalLen = string.Empty;
        #endregion
        #region Klassen für Datenstrukturen
        private class clsPulse
        {
            private float mfltPulse;
            private bool mblnOverflow;

            public clsPulse(float fltPulse, bool blnOverflow)
            {
                mfltPulse = fltPulse;
                mblnOverflow = blnOverflow;
            }

            public float Pulse
            {
                get { return mfltPulse; }
            }

            public bool Overflow
            {
                get { return mblnOverflow; }
            }
        }

        private class clsIntervall
        {
            private System.TimeSpan mPeriod;
            private System.TimeSpan mLenLastInterval;
            private List<clsPulse> mlstPulse = new List<clsPulse>();
            private bool mblnPulsOverflow;
            private string mstrUnitText = string.Empty; 

            public clsIntervall(string strIntervall)
            {
                mblnPulsOverflow = false;
                // The code is the second hex byte of an interval record. Only 0 to 12 are
                // accepted; anything else throws.
                switch(Convert.ToInt32(strIntervall, 16))
                {
                    case 0 : mPeriod = new TimeSpan(7,0,0,0); mstrUnitText = "d7"; break;
                    case 1 : mPeriod = new TimeSpan(3,0,0,0); mstrUnitText = "d3"; break;
                    case 2 : mPeriod = new TimeSpan(1, 0, 0, 0); mstrUnitText = "d1"; break;
                    case 3 : mPeriod = new TimeSpan(0, 12, 0, 0); mstrUnitText = "h12"; break;
                    case 4 : mPeriod = new TimeSpan(0, 2, 0, 0); mstrUnitText = "h2"; break;
                    case 5 : mPeriod = new TimeSpan(0, 1, 0, 0); mstrUnitText = "h1"; break;
                    case 6 : mPeriod = new TimeSpan(0, 0, 30, 0); mstrUnitText = "m30"; break;
                    case 7 : mPeriod = new TimeSpan(0, 0, 10, 0); mstrUnitText = "m10"; break;
                    case 8 : mPeriod = new TimeSpan(0, 0, 5, 0); mstrUnitText = "m5"; break;
                    case 9 : mPeriod = new TimeSpan(0, 0, 2, 0); mstrUnitText = "m2"; break;
                    case 10 : mPeriod = new TimeSpan(0, 0, 1, 0); mstrUnitText = "m1"; break;
                    case 11 : mPeriod = new TimeSpan(0, 0, 0, 30); mstrUnitText = "s30"; break;
                    case 12 : mPeriod = new TimeSpan(0, 0, 0, 10); mstrUnitText = "s10"; break;
                    default : throw new Exception(String.Format(GetStringResource("InvalidInterv"), strIntervall));
                }
                // The short key, e.g. "m10", is swapped for its localized text, or kept as-is when
                // no resource exists.
                mstrUnitText = GetStringResource(mstrUnitText);
                // Until a part-interval record arrives, the last pulse is taken to cover a full
                // period.
                mLenLastInterval = mPeriod;
            }

            public void AddPulse(string strPulse)
            {
                // The overflow flag set by SetPulsOverflow marks only this one pulse and is
                // cleared at once.
                mlstPulse.Add(new clsPulse(HexToFloat(strPulse), mblnPulsOverflow));
                mblnPulsOverflow = false;
            }

            /// <summary>
            /// The devices does not always have pulses to the full interval length.
            /// In this case, last pulse gets splitted in two:
            /// full interval  + part interval
            /// for this part interval, length is stored in this method
            /// </summary>
            /// <param name="strILength">The interval length in format 0606 (hex), wich is 0x0606 * 10 seconds</param>
            public void SetLastIntervalLength(string strILength)
            {
                // The two bytes arrive low byte first, so they are swapped before parsing; the
                // unit is 10 seconds. Example: "0600" becomes 0x0006 = 6, which is 60 s. "0606"
                // becomes 0x0606 = 1542, which is 15420 s.
                mLenLastInterval = new TimeSpan(0, 0, Convert.ToInt32(strILength.Substring(2, 2) + strILength.Substring(0, 2), 16) * 10);
            }

            /// <summary>
            /// Convert NDL's 2 byte float format to real float
            /// </summary>
            /// <param name="strHexFloat"></param>
            /// <returns></returns>
            protected float HexToFloat(string strHexFloat)
            {
                // The 16-bit value has a 10-bit mantissa in the low bits and a 6-bit exponent
                // field above it. The exponent is (field + 1) >> 1, so fields 1 and 2 both give
                // exponent 1. Examples: 0x03FF gives 1023; 0x0400 and 0x0800 both give 2^0 * 1024
                // = 1024; 0x0C00 gives 2 * 1024 = 2048.
                int intValue = Convert.ToInt32(strHexFloat, 16);
                int intVal = intValue & 0x3ff;
                int intSig = (intValue & 0xfc00) >> 10;
                // A field of 0 leaves the mantissa as a plain count. Any other field adds the
                // implicit 0x400 bit.
                intSig = (intSig + 1) >> 1;
                if (intSig == 0)
                    return intVal;
                else
                    return (float)((Math.Pow(2, intSig - 1) * (0x400 + intVal)));
            }
            /// <summary>
            /// Pulse got overflowed
            /// Should be calles before pulse gets created
            /// </summary>
            public void SetPulsOverflow()
            {
                // Applies to the next AddPulse call on this interval, not to the one already
                // stored.
                mblnPulsOverflow = true;
            }
            /// <summary>
            /// returns resourcestring with text in current language
            /// </summary>
            /// <param name="strKey">resource key</param>
            /// <returns>text in current language</returns>
            private string GetStringResource(string strKey)
            {
                Assembly thisExe;
                thisExe = this.GetType().Assembly;

                string strResource = strKey;
                try
                {
                    ResourceManager rm = new ResourceManager("GammaData.GammaData",
                            thisExe);
                    strResource = rm.GetString(strKey);
                    if (!string.IsNullOrEmpty(strResource))
                        strResource = strResource.Replace("\\t", "\t");
                }
                catch (MissingManifestResourceException)
                {
                }

                if (!string.IsNullOrEmpty(strResource))
                    return strResource;
                else
                    return strKey;
            }
            /// <summary>
            /// Count of pulses in the current interval
            /// </summary>
            public int PulseCount
            {
                get
                {
                    return mlstPulse.Count;
                }
            }

            /// <summary>
            /// List of pulse objects
            /// </summary>
            public List<clsPulse> Pulses
            {
                get
                {
                    return mlstPulse;
                }
            }

            /// <summary>
            /// Time Interval global for this interval
            /// </summary>
            public System.TimeSpan Period
            {
                get
                {
                    return mPeriod;
                }
            }

            public string UnitText
            {
                get
                {
                    return mstrUnitText;
                }
            }
            /// <summary>
            /// Time Interval for last part interval of current interval
            /// </summary>
            public TimeSpan LastPeriod
            {
                get
                {
                    return mLenLastInterval;
                }
            }
        }

        private class clsTimestamp
        {
            private List<clsIntervall> mlstIntervall = new List<clsIntervall>();
            private DateTime mdtTimestamp;
            private clsIntervall mCurIntervall;
            private string mstrLastInterval = string.Empty;
            public clsTimestamp(string strTimeStamp, string strLastInterval)
            {
                // Expects exactly 10 decimal digits in pairs: minute, hour, day, month, two-digit
                // year. The year is added to 2000. Example: "3014150609" gives 2009-06-15
                // 14:30:00. int.Parse reads the pairs as decimal, not hex.
                if (strTimeStamp.Length != 10)
                    throw new Exception(GetStringResource("InvalidTs"));
                // The interval code in force before this timestamp. It is used if a pulse arrives
                // before any interval record.
                mstrLastInterval = strLastInterval;

                mdtTimestamp = new DateTime(2000 + int.Parse(strTimeStamp.Substring(8, 2)), 
                                     int.Parse(strTimeStamp.Substring(6, 2)),
                                     int.Parse(strTimeStamp.Substring(4, 2)),
                                     int.Parse(strTimeStamp.Substring(2, 2)),
                                     int.Parse(strTimeStamp.Substring(0, 2)), 0);
            }

            public clsTimestamp(DateTime dt, string strLastInterval)
            {
                mstrLastInterval = strLastInterval;
                mdtTimestamp = dt; 
            }

            public bool AddIntervall(string strInterval)
            {
                clsIntervall xIntervall = new clsIntervall(strInterval);
                mlstIntervall.Add(xIntervall);
                mCurIntervall = xIntervall;
                return true;
            }

            public void AddPulse(string strPuls)
            {
                // Wenn noch kein Intervall erkannt wurde,
                // dann das letzte als das aktuelle verwenden.
                // Den Fall z.B. im Debug-Import und wenn auf dem 
                // Device kein Intervall vor dem ersten Puls eingestellt wird.
                // In den empirischen Daten aber schon. Dort trotzdem
                // verwenden. Puls ist ja mehr wert, als Zeitintervall
                if (mCurIntervall == null)
                    AddIntervall(mstrLastInterval);
                
                mCurIntervall.AddPulse(strPuls);
            }

            public void SetLastIntervalLength(string strIntervalLength)
            {
                // Needs an interval already added to this timestamp. Otherwise mCurIntervall is
                // null.
                mCurIntervall.SetLastIntervalLength(strIntervalLength);
            }

            public void SetPulsOverflow()
            {
                mCurIntervall.SetPulsOverflow();
            }
            /// <summary>
            /// returns resourcestring with text in current language
            /// </summary>
            /// <param name="strKey">resource key</param>
            /// <returns>text in current language</returns>
            private string GetStringResource(string strKey)
            {
                Assembly thisExe;
                thisExe = this.GetType().Assembly;

                string strResource = strKey;
                try
                {
                    ResourceManager rm = new ResourceManager("GammaData.GammaData",
                            thisExe);
                    strResource = rm.GetString(strKey);
                    if (!string.IsNullOrEmpty(strResource))
                        strResource = strResource.Replace("\\t", "\t");
                }
                catch (MissingManifestResourceException)
                {
                }

                if (!string.IsNullOrEmpty(strResource))
                    return strResource;
                else
                    return strKey;
            }
            /// <summary>
            /// Timestamp
            /// </summary>
            public DateTime Timestamp
            {
                get
                {
                    return mdtTimestamp;
                }
            }
            /// <summary>
            /// List of all intervlas in this timestamp
            /// </summary>
            public List<clsIntervall> Intervals
            {
                get
                {
                    return mlstIntervall;
                }
            }
        }
        #endregion // Klasse zur Repräsentierung der Rohdaten aus dem NDL

        /// <summary>
        /// Used to store actual datasource position, a way to skip over
        /// invalid data from NDL which can't be interpreted 
        /// </summary>
        public int BytesRead
        {
            get
            {
                return mintBytesRead;
            }
        }
        public int BytesToRead
        {
            get
            {
                return mintBytesToRead;
            }
        }
        private enum DataTypes
        {
            /// <summary>
            /// not set to anything
            /// </summary>
            NotSet,
            /// <summary>
            /// current datapart contains a new pulse
            /// </summary>
            Pulse,
            /// <summary>
            /// timestamp with start and called whenever date or time are set
            /// </summary>
            Timestamp,
            /// <summary>
            /// start of period with given period length
            /// </summary>
            Interval,
            OverflowAeqDL,
            /// <summary>
            /// This is when the last interval is shortened towards the time where
            /// the user stopped recording. This is stored in the last Intervall
            /// </summary>
            PartIntervalLen
        }
        /// <summary>
        /// Constructor, just stores version stuff, rest of initialization happens in ReadLine calls.
        /// </summary>
        /// <param name="strVersion"></param>
        /// <param name="strSerial"></param>
        /// <param name="intBytesToRead"></param>
        public clsGammaDataV3(string strVersion, 
                              string strSerial,
                              int intBytesToRead)
        {
            // No data is decoded here. intBytesToRead sets how many device bytes ReadLine will
            // consume.
            mstrVersion = strVersion;
            mstrSerial = strSerial;
            mintBytesToRead = intBytesToRead;
        }

        public override void Reset()
        {
            mstrVersion = string.Empty;
            mstrSerial = string.Empty;
            mintBytesToRead = 0;
            mintBytesRead = 0;
            mlstTimeStamp.Clear();
            mstrLastIntervalLen = null;
            mstrData = string.Empty;
            menuDataTypes = DataTypes.NotSet;
            mCurTimeStamp = null;
            // mstrLastIntervalLen becomes null here, not empty. A pulse before any interval record
            // then passes null on to the interval parser.
        }

        public override bool ReadLine(string strLine, bool blnDebug)
        {
            // Sometimes, begin of record is repeated (e.g. MC1210)
            // Ignore
            if (strLine == "VELSAVIK Protokoll")
                return false;
            // A line is 64 hex characters (32 bytes) plus a 2-character checksum.
            if (strLine.Length != 66)
                throw new Exception(string.Format(GetStringResource("ErrorInLine"), strLine)); // I/O gamma: unvollständige lines
            if (!CheckChecksum(strLine))
                throw new Exception(GetStringResource("ErrorChecksum")); // I/O gamma: unvollständige lines

            // Zum Debuggen, die gelesenen Bytes simulieren
            if (blnDebug)
            {
                // Debug mode only counts 32 bytes per line and decodes nothing. It is capped so
                // ReadingDone becomes true.
                mintBytesRead += 32;
                if (mintBytesRead > mintBytesToRead)
                    mintBytesRead = mintBytesToRead;
                return true;
            }
            else
            {

                // seriel daten in anhang speichern und im nachgang verarbeiten (falls fehler auftreten,
                // sollte der datenblock 'am stück' von n-panel lesbar sein
                // Wenn diese Funktion irgendetwas schlecht findet, dann wird hieruaf
                // einfach vertraut
                mstrData += strLine.Substring(0, strLine.Length - 2);

                bool blnStop = false;

                // CountByteRead < gGamma.Count is to enable S0.4 and M2 devices to work too
                // which always put in extra stuff
                while (!blnStop && mintBytesRead < mintBytesToRead && mstrData.Length > 0)
                {
                    // Einmal pro Stream ist dann der DataType nicht gesetzt, nämlich wenn ein neuer Datenstrom beginnt
                    if (menuDataTypes == DataTypes.NotSet)
                    {
                        ushort intActValue = System.Convert.ToUInt16(mstrData.Substring(0, 2), 16);
                        // A lead byte below 0xF0 is a 2-byte pulse value. 0xF5 and 0xFA start
                        // control records. Any other byte of 0xF0 or more throws.
                        if (intActValue >= 0xF0)
                        {
                            switch (intActValue)
                            {
                                case 0xF5:
                                    // The sub-type byte is needed to classify an 0xF5 record.
                                    // Without it, stop and wait for more data.
                                    if (mstrData.Length > 3)
                                    {
                                        ushort intSubType = System.Convert.ToUInt16(mstrData.Substring(2, 2), 16);
                                        if (intSubType < 0x20) // valid intervals
                                            menuDataTypes = DataTypes.Interval;
                                        else
                                            if (intSubType == 0xEE) // EE: part intervall
                                                menuDataTypes = DataTypes.PartIntervalLen;
                                            else if (intSubType == 0xEF) // EF: start of record / timezone
                                                menuDataTypes = DataTypes.Timestamp;
                                            else
                                                if (intSubType >= 0xF0 && intSubType <= 0xFE) // undefined byte /timeshifts?
                                                {
                                                    // Two-byte 0xF5 0xF0 to 0xFE records are skipped and
                                                    // only counted.
                                                    mstrData = mstrData.Remove(0, 4);
                                                    mintBytesRead += 2;
                                                    menuDataTypes = DataTypes.NotSet;
                                                }
                                                else
                                                    throw new Exception(string.Format(GetStringResource("UnkownToken2"), mstrData.Substring(0, 2), mstrData.Substring(2, 2)));
                                    }
                                    else
                                    {
                                        blnStop = true;
                                    }
                                    break;
                                case 0xFA:
                                    menuDataTypes = DataTypes.OverflowAeqDL;
                                    break;
                                default:
                                    menuDataTypes = DataTypes.NotSet;
                                    throw new Exception(string.Format(GetStringResource("UnkownToken1"), mstrData.Substring(0, 2), mintBytesRead));
                            } // switch art der datastream
                        } // max wert ist für minute bei wert 2 innerhalb eines skandatensatzes für puls bei F0 
                        else // cte_pusles_normal                                                                // initialer wert bei daten im controlpanel
                            menuDataTypes = DataTypes.Pulse;
                    }
                    switch (menuDataTypes)
                    {
                        case DataTypes.Pulse:
                            if (mstrData.Length >= 4)
                            {
                                // Needs a timestamp record earlier in the stream. Otherwise
                                // mCurTimeStamp is null.
                                mCurTimeStamp.AddPulse(mstrData.Substring(0, 4));
                                mstrData = mstrData.Remove(0, 4);
                                mintBytesRead += 2;
                                menuDataTypes = DataTypes.NotSet;
                            }
                            else
                                blnStop = true;
                            break;
                        case DataTypes.Interval:
                            if (mstrData.Length >= 4)
                            {
                                // The code is remembered so later timestamps can fall back to it
                                // for pulses that arrive before their own interval record.
                                mstrLastIntervalLen = mstrData.Substring(2, 2);
                                mCurTimeStamp.AddIntervall(mstrLastIntervalLen);
                                mstrData = mstrData.Remove(0, 4);
                                mintBytesRead += 2;
                                menuDataTypes = DataTypes.NotSet;
                            }
                            else
                                blnStop = true;
                            break;
                        case DataTypes.Timestamp:
                            // A timestamp record is 7 bytes: 0xF5 0xEF followed by 5 bytes of
                            // minute, hour, day, month and year, 14 characters in all.
                            if (mstrData.Length >= 14)
                            {
                                clsTimestamp objTimestamp = new clsTimestamp(mstrData.Substring(4, 10), mstrLastIntervalLen);
                                mlstTimeStamp.Add(objTimestamp);
                                mCurTimeStamp = objTimestamp;
                                mstrData = mstrData.Remove(0, 14);
                                mintBytesRead += 7;
                                menuDataTypes = DataTypes.NotSet;
                            }
                            else
                                blnStop = true;
                            break;
                        case DataTypes.PartIntervalLen:
                            if (mstrData.Length >= 8)
                            {
                                // An 8-character record: 0xF5 0xEE, then 2 length bytes low byte
                                // first. It shortens the last pulse of the current interval.
                                mCurTimeStamp.SetLastIntervalLength(mstrData.Substring(4, 4));
                                mstrData = mstrData.Remove(0, 8);
                                mintBytesRead += 4;
                                menuDataTypes = DataTypes.NotSet;
                            }
                            else
                                blnStop = true;
                            break;
                        case DataTypes.OverflowAeqDL:
                            if (mstrData.Length >= 2)
                            {
                                // 0xFA is one byte and flags the pulse that follows as overflowed.
                                mCurTimeStamp.SetPulsOverflow();
                                mstrData = mstrData.Remove(0, 2);
                                mintBytesRead++;
                                menuDataTypes = DataTypes.NotSet;
                            }
                            else
                                blnStop = true;
                            break;
                        // Reached only after an 0xF5 0xF0 to 0xFE skip. The loop then classifies
                        // the next byte.
                        case DataTypes.NotSet:
                            break;
                        default :
                            throw new Exception(GetStringResource("UnknownDataType"));
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Nur wahnsinnig wichtig, falsche daten aus nanutzung NDL zu kontrollieren (eeprom enthaelt falsche werte)
        /// </summary>
        /// <param name="strLine"></param>
        /// <returns></returns>
        protected bool CheckChecksum(string strLine)
        {
            // The checksum is the sum of all data bytes modulo 256, compared with the last byte.
            // Example: bytes 0xF0 and 0x20 sum to 0x110, giving a checksum of 0x10.
            string dataPart = strLine.Substring(0, strLine.Length - 2);
            UInt32 readCchk = Convert.ToUInt32(("0x" + strLine.Substring(strLine.Length - 2)), 16);
            UInt32 calcCchk = 0;

            for (int i = 0; i < dataPart.Length; i += 2)
            {
                calcCchk += Convert.ToUInt32(("0x" + dataPart.Substring(i, 2)), 16);
                calcCchk %= 256;
            }
            if (calcCchk != readCchk)
                return false;
            return true;
        }

        /// <summary>
        /// Aktuelle Werte in strFileName abspeichern.
        /// </summary>
        /// <param name="strFileName">Dateiname</param>
        public override void SaveAsText(string strFileName)
        {
            System.Collections.Generic.List<String> lstFile = new System.Collections.Generic.List<String>();
            // The header names the calling assembly and its version, not this library.
            Assembly assembly = Assembly.GetCallingAssembly();
            AssemblyName an = assembly.GetName();
            String appName = String.Format("{0} {1}", an.Name, an.Version);
            string strHeader = String.Format(GetStringResource("TextHeader"), appName, System.IO.Path.GetFileName(strFileName), mstrSerial);
            lstFile.Add(strHeader);

            Int32 intIndex = 1; // First Index
            double dblPulsPerMin;
            bool blnSetDateTime = false;
            TimeSpan tsPeriod = new TimeSpan();

            System.DateTime dtRowStart;

            foreach (clsTimestamp xTimeStamp in mlstTimeStamp)
            {
                // From the second timestamp on, the row written just before it is marked as
                // followed by a date/time setting.
                if (blnSetDateTime)
                    lstFile[lstFile.Count - 1] += string.Format("\t{0}", GetStringResource("SetDateTime"));
                
                // Row times restart at each timestamp and then advance with each period within it.
                dtRowStart = xTimeStamp.Timestamp;
                foreach (clsIntervall xIntervall in xTimeStamp.Intervals)
                {
                    tsPeriod = xIntervall.Period;

                    // ganze Intervallen beenden
                    for (int intPulsPos = 0; intPulsPos < xIntervall.PulseCount-1; intPulsPos ++)
                    {
                        // Pulse / minutes gives counts per minute. Example: 600 pulses in a 10-minute
                        // interval is 60 per minute, or 1.000 cps.
                        dblPulsPerMin = xIntervall.Pulses[intPulsPos].Pulse / tsPeriod.TotalMinutes;
                        string strRow = string.Format("{0:0000}\t{1}\t{2:G}\t{3:G}\t{4:0000000000}\t{5:0.000}\t{6:0.000}\t{7}",
                                intIndex++, // nummer csv_line
                                xIntervall.UnitText,
                                dtRowStart,
                                dtRowStart + tsPeriod,
                                xIntervall.Pulses[intPulsPos].Pulse,
                                dblPulsPerMin / 60, // cps
                                Dosisrate(dblPulsPerMin), // uSv/h
                                xIntervall.Pulses[intPulsPos].Overflow  ? "*" : string.Empty);
                        lstFile.Add(strRow);
                        dtRowStart = dtRowStart + tsPeriod; // timestamp for each interval used here no vorgaenger termstamp for exporting data!      

                    } // for i per intervall operation                      

                    // Work on last intervalpart...
                    if (xIntervall.PulseCount > 0) // kein puls im interval vorhanden?
                    {
                        TimeSpan tsLastPeriod = xIntervall.LastPeriod;
                        if (tsLastPeriod.TotalSeconds > 0)
                        {
                            double dblLastPulse = xIntervall.Pulses[xIntervall.PulseCount - 1].Pulse; // letzte partintervalpuls

                            dblPulsPerMin = dblLastPulse / xIntervall.LastPeriod.TotalMinutes;
                            string strRow = string.Format("{0:0000}\t{1}\t{2:G}\t{3:G}\t{4:0000000000}\t{5:0.000}\t{6:0.000}\t{7}{8}",
                                    intIndex++, // nummer csv_line
                                    xIntervall.UnitText,
                                    dtRowStart,
                                    dtRowStart + xIntervall.LastPeriod,
                                    xIntervall.Pulses[xIntervall.PulseCount - 1].Pulse,
                                    dblPulsPerMin / 60, // cps
                                    Dosisrate(dblPulsPerMin), // uSv/h
                                    xIntervall.Pulses[xIntervall.PulseCount - 1].Overflow  ? "*" : string.Empty,
                                    xIntervall.Period != xIntervall.LastPeriod ? "+" : string.Empty);
                            lstFile.Add(strRow);
                            dtRowStart += xIntervall.LastPeriod;
                        } // if TotalSeconds > 0                        
                    } // if Conuntpulsw in intervall > 0 (ohne if consitruct zum testen des exports manchmal programmabbruch)            
                } // foreach Interval            
                blnSetDateTime = true;
            }// foreach timestamp   

            System.IO.StreamWriter objFileOut;
            // Created only after all rows are built, so a failure while formatting leaves no
            // partial file.
            objFileOut = new System.IO.StreamWriter(strFileName);
            foreach (String strLine in lstFile)
            {
                objFileOut.WriteLine(strLine);
            }
            objFileOut.Close();
        }

        /// <summary>
        /// Aktuelle Werte in strFileName abspeichern.
        /// </summary>
        /// <param name="strFileName">Dateiname</param>
        public override void SaveAsCsv(string strFileName)
        {
            System.Collections.Generic.List<String> lstFile = new System.Collections.Generic.List<String>();
            // Same rows as SaveAsText but separated by ';'. Column 2 holds the length in seconds
            // instead of the unit text.
            lstFile.Add(GetStringResource("TextHeaderCsv"));
            
            Int32 intIndex = 1; // First Index
            double dblPulsPerMin;
            bool blnSetDateTime = false;
            TimeSpan tsPeriod = new TimeSpan();

            System.DateTime dtRowStart;

            foreach (clsTimestamp xTimeStamp in mlstTimeStamp)
            {
                // Marks the row written before each later timestamp, as in SaveAsText.
                if (blnSetDateTime)
                    lstFile[lstFile.Count - 1] += string.Format(";{0}", GetStringResource("SetDateTime"));
                
                dtRowStart = xTimeStamp.Timestamp;
                foreach (clsIntervall xIntervall in xTimeStamp.Intervals)
                {
                    tsPeriod = xIntervall.Period;

                    // ganze Intervallen beenden
                    for (int i = 0; i < xIntervall.PulseCount - 1; i++)
                    {
                        // Counts per minute. Dividing by 60 in the row gives cps.
                        dblPulsPerMin = xIntervall.Pulses[i].Pulse / tsPeriod.TotalMinutes;
                        string strRow = string.Format("{0:0000};{1};{2:G};{3:G};{4:0000000000};{5:0.000};{6:0.000};{7};",
                                intIndex++, // nummer csv_line
                                xIntervall.Period.TotalSeconds, // interval length in seconds
                                dtRowStart,
                                dtRowStart + tsPeriod,
                                xIntervall.Pulses[i].Pulse,
                                dblPulsPerMin / 60, // cps
                                Dosisrate(dblPulsPerMin), // uSv/h
                                xIntervall.Pulses[i].Overflow ? "*" : string.Empty);
                        lstFile.Add(strRow);
                        dtRowStart += tsPeriod; // timestamp for each interval used here no vorgaenger termstamp for exporting data!      

                    } // for i per intervall operation                      

                    // Work on last intervalpart...
                    if (xIntervall.PulseCount > 0) // kein puls im interval vorhanden?
                    {
                        TimeSpan tsLastPeriod = xIntervall.LastPeriod;
                        if (tsLastPeriod.TotalSeconds > 0)
                        {
                            double dblLastPulse = xIntervall.Pulses[xIntervall.PulseCount - 1].Pulse; // letzte partintervalpuls

                            // The rate of the last part uses its own length, which may be shorter
                            // than the period.
                            dblPulsPerMin = dblLastPulse / xIntervall.LastPeriod.TotalMinutes;
                            string strRow = string.Format("{0:0000};{1};{2:G};{3:G};{4:0000000000};{5:0.000};{6:0.000};{7};{8}",
                                    intIndex++, // nummer csv_line
                                    xIntervall.LastPeriod.TotalSeconds, // interval length in seconds
                                    dtRowStart,
                                    dtRowStart + xIntervall.LastPeriod,
                                    xIntervall.Pulses[xIntervall.PulseCount - 1].Pulse,
                                    dblPulsPerMin / 60, // cps
                                    Dosisrate(dblPulsPerMin), // uSv/h
                                    xIntervall.Pulses[xIntervall.PulseCount - 1].Overflow ? "*" : string.Empty,
                                    xIntervall.Period != xIntervall.LastPeriod ? "+" : string.Empty);
                            lstFile.Add(strRow);
                            dtRowStart += xIntervall.LastPeriod;
                        } // if TotalSeconds > 0                        
                    } // if Conuntpulsw in intervall > 0 (ohne if consitruct zum testen des exports manchmal programmabbruch)            
                } // foreach Interval            
                blnSetDateTime = true;
            }// foreach timestamp   

            System.IO.StreamWriter objFileOut;
            objFileOut = new System.IO.StreamWriter(strFileName);
            foreach (String strLine in lstFile)
            {
                objFileOut.WriteLine(strLine);
            }
            objFileOut.Close();
        }

        /// <summary>
        /// Calculates dose rate from impulses for given device
        /// </summary>
        /// <param name="dblPulsPerMin">Impulses per minute</param>
        /// <returns>dose rate</returns>
        protected double Dosisrate(double dblPulsPerMin)
        {
            // The input is counts per minute. Example: 60 cpm gives 60 / (106.5198 - 0.01827),
            // about 0.563.
            return dblPulsPerMin / (((-0.0003045) * dblPulsPerMin) + 106.5198);
        }
        /// <summary>
        /// returns current value of resourcestring
        /// </summary>
        /// <param name="strKey">key of resource</param>
        /// <returns>Value in current language</returns>
        private string GetStringResource(string strKey)
        {
            Assembly thisExe;
            thisExe = this.GetType().Assembly;

            string strResource = strKey;
            try
            {
                ResourceManager rm = new ResourceManager("GammaData.GammaData",
                        thisExe);
                strResource = rm.GetString(strKey);
                // Resource texts hold a literal backslash-t, which is turned into a real tab for
                // column headers.
                if (!string.IsNullOrEmpty( strResource))
                    strResource = strResource.Replace("\\t", "\t");
            }
            catch (MissingManifestResourceException)
            {
            }

            if (!string.IsNullOrEmpty(strResource))
                return strResource;
            else
                return strKey;
        }

        public override bool ReadingDone
        {
            // Also true for a new instance created with 0 bytes to read.
            get { return mintBytesRead >= mintBytesToRead; }
        }

        public override DateTime StartTime
        {
            // Throws when no timestamp record has been decoded.
            get { return mlstTimeStamp[0].Timestamp; }
        }

        public override string McVersion
        {
            get { return mstrVersion; }
        }

        public override string SerialNo
        {
            get { return mstrSerial; }
        }
    }
}
