/*
 * Static helpers: a blocking wait, error logging through the framework host, a digit check, and
 * reading small unsigned integers out of a byte list. GetIntValue calls GetByteArray to copy the
 * requested slice and then picks a BitConverter conversion by length, so its result type depends
 * on its input.
 */
using System;
using AppFrameWork;
using System.Timers;
using System.Linq;
using System.Collections.Generic;

namespace TelroTra.SysData
{
    public class HelperModule
    {

        /// <summary>
        /// Busy-waits on the calling thread until a one-shot timer fires, keeping that thread
        /// spinning for the whole wait.
        /// </summary>
        public static void Sleep(int waitTimeMilli)
        {
            // System.Timers.Timer rejects an interval of zero or less, so such requests wait 1 ms
            // instead.
            if (waitTimeMilli <= 0)
                waitTimeMilli = 1;
            int timerTick = 0;
            System.Timers.Timer msTimer = new System.Timers.Timer(waitTimeMilli);
            msTimer.AutoReset = false;
            msTimer.Elapsed += (s, args) => { timerTick = 1; };
            msTimer.Start();
            // timerTick is captured and set from the timer thread, so the loop reads it with
            // Volatile.Read to see that write.
            while (System.Threading.Volatile.Read(ref timerTick) == 0)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Sends the message and exception to the framework host's debug logger at Error level.
        /// </summary>
        public static void Debug(string message,Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, message,ex);
        }

        /// <summary>
        /// Uses char.IsDigit, which also accepts non-ASCII decimal digits; an empty string returns
        /// true.
        /// </summary>
        public static bool IsDigit(string value)
        {
            foreach (char c in value)
                if (!char.IsDigit(c)) return false;

            return true;
        }

        /// <summary>
        /// Returns ushort for 2 bytes, uint for 4, ulong for 8, and uint for 3 after padding; any
        /// other count returns the copied byte array. A slice past the end of the list gives int 0,
        /// and an exception gives an empty byte array. BitConverter uses machine byte order, so on
        /// a little-endian machine bytes 0x34, 0x12 read as 0x1234 (4660).
        /// </summary>
        public static dynamic GetIntValue(List<byte> bytes, int startIndex, int numOfBytes)
        {
            byte[] byteArray;
            dynamic returnValue;
            try
            {
                byteArray = GetByteArray(bytes, startIndex, numOfBytes);

                if (byteArray != null)
                {
                    if (numOfBytes == 2)
                    {
                        returnValue = BitConverter.ToUInt16(byteArray, 0);
                    }
                    else if (numOfBytes == 4)
                    {
                        returnValue = BitConverter.ToUInt32(byteArray, 0);
                    }
                    else if (numOfBytes == 8)
                    {
                        returnValue = BitConverter.ToUInt64(byteArray, 0);
                    }
                    else if (numOfBytes > 2 && numOfBytes < 4)
                    {
                        var byteList = byteArray.ToList();
                        // The zero goes last, which is the high byte on a little-endian machine,
                        // so the 3-byte value keeps its meaning as a uint.
                        byteList.Add(0);
                        byteArray = byteList.ToArray();
                        returnValue = BitConverter.ToUInt32(byteArray, 0);
                    }
                    else if (byteArray == null)
                    {
                        returnValue = 0;
                    }
                    else
                    {
                        returnValue = byteArray;
                    }
                }
                else if (byteArray == null)
                {
                    returnValue = 0;
                }
                else
                {
                    returnValue = byteArray;
                }

            }
            catch (Exception)
            {
                returnValue = new byte[0];
            }
            return returnValue;
        }

        /// <summary>
        /// Copies numOfBytes bytes starting at startIndex and returns null if the slice runs past
        /// the end. An empty list skips the copy and returns a zero-filled array, which GetIntValue
        /// reads as 0 for 2, 4 or 8 bytes. A negative count throws before the try, and
        /// GetIntValue's catch handles it.
        /// </summary>
        private static dynamic GetByteArray(List<byte> bytes, int startIndex, int numOfBytes)
        {
            var data = new byte[numOfBytes];
            try
            {
                if (bytes.Count > 0)
                {
                    int endIndex = startIndex + numOfBytes;
                    if (endIndex <= bytes.Count)
                    {
                        int j = 0;
                        for (int i = startIndex; i < endIndex; i++)
                        {
                            data[j] = bytes[i];
                            j++;
                        }
                    }
                    else
                    {
                        data = null;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return data;
        }

    }

}
