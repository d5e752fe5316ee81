using System;

namespace GammaData
{
    /// <summary>
    /// Version 2 counters (firmware below 6): the whole memory of 2048 bytes, sent in lines of 16
    /// bytes (32 hex characters and the checksum), and no serial number. Two lines in a row are
    /// joined into one version 3 line, so the decoding and the export are those of clsGammaDataV3.
    /// </summary>
    public class clsGammaDataV2 : clsGammaDataV3
    {
        private string mstrHalfLine = string.Empty;

        public clsGammaDataV2()
            : this(string.Empty)
        {
        }

        public clsGammaDataV2(string strVersion)
            : base(strVersion, string.Empty, 2048)
        {
        }

        public override void Reset()
        {
            base.Reset();
            mstrHalfLine = string.Empty;
        }

        public override bool ReadLine(string strLine, bool blnDebug)
        {
            // Other lengths (the repeated header, broken lines) are left to the version 3 rules.
            if (strLine.Length != 34)
                return base.ReadLine(strLine, blnDebug);
            if (mstrHalfLine.Length == 0)
            {
                mstrHalfLine = strLine;
                return true;
            }
            // The checksum of the joined line is the sum of both checksums modulo 256.
            int intChecksum = (Convert.ToInt32(mstrHalfLine.Substring(32), 16) + Convert.ToInt32(strLine.Substring(32), 16)) % 256;
            string strJoined = mstrHalfLine.Substring(0, 32) + strLine.Substring(0, 32) + intChecksum.ToString("X2");
            mstrHalfLine = string.Empty;
            return base.ReadLine(strJoined, blnDebug);
        }
    }
}
