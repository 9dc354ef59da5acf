/*
 * Holds the file header fields (cookie, version, file size and waveform count) that
 * AgilentBINFormat reads first, and ValidateHeader decides whether the file is accepted.
 */
using System;

namespace AppFrameWork
{
    internal class AgilentFileHeader
    {
        public char[] Cookie;

        public int FileSize;

        public int NumberOfWaveforms;

        public char[] Version;

        public AgilentFileHeader()
        {
            Cookie = new char[2];
            Version = new char[2];
            NumberOfWaveforms = 0;
            FileSize = 0;
        }

        /// <summary>
        /// Returns false when the version char is neither '1' nor '2', the size is negative or the
        /// waveform count is zero.
        /// </summary>
        public bool ValidateHeader()
        {
            if (Cookie[0] != 'A' && Cookie[1] != 'G')
            {
                return false;
            }
            else if (Version[0] != '1' && Version[0] != '2')
            {
                return false;
            }
            else if (FileSize < 0)
            {
                return false;
            }
            else if (NumberOfWaveforms == 0)
            {
                return false;
            }

            return true;
        }
    }
}
