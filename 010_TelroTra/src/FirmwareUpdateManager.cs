using System;
using System.IO;
using AppFrameWork;
using WelriNo;

namespace TelroTra
{
    /// <summary>
    /// Sends firmware images to the tester through the Ethernet link: the controller image (stored
    /// on its SD card), the eload image and the short-fixture SSBL image. An image goes out in
    /// chunks (offset, bytes), then a closing command with the total size and the byte checksum.
    /// </summary>
    public class FirmwareUpdateManager
    {
        public const int ChunkSize = 1024;

        private readonly CommonAPILib m_CommonAPILib;

        public FirmwareUpdateManager()
        {
            m_CommonAPILib = QIAPIEngine.GetQIAPIEngine(false).m_CommonAPIcontroller;
        }

        private static bool IsTPT
        {
            get { return FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT; }
        }

        /// <summary>Writes the controller firmware image to the controller's SD card.</summary>
        public bool UpdatedFWtoSDcard()
        {
            string image = FWAppObj.FWHost.FW_Location + (IsTPT ? "TestPowerDriver.bin" : "OrangePower_2.bin");
            return SendImage(TesterCommand.UpdatedFWtoSDcard, image, 0);
        }

        /// <summary>Writes the eload firmware image.</summary>
        public bool UpdateEloadFw()
        {
            string image = FWAppObj.FWHost.FW_Location + (IsTPT ? "orange_tpt.bin" : "orange_eload_main.bin");
            return SendImage(TesterCommand.UpdateEloadFw, image, 0);
        }

        /// <summary>Writes an SSBL image (e.g. the short fixture's) starting at the given address.</summary>
        public bool Update_EP_SSBL_FW(string imagePath, int startAddress)
        {
            return SendImage(TesterCommand.Update_EP_SSBL_FW, imagePath, startAddress);
        }

        /// <summary>Restarts the controller so that it boots the new firmware.</summary>
        public bool RebootController()
        {
            return m_CommonAPILib.System_Reset();
        }

        private bool SendImage(TesterCommand command, string imagePath, int startAddress)
        {
            if (!File.Exists(imagePath))
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FirmwareUpdateManager : " + command + " : no image " + imagePath);
                return false;
            }
            byte[] image = File.ReadAllBytes(imagePath);
            uint checksum = 0;
            for (int offset = 0; offset < image.Length; offset += ChunkSize)
            {
                byte[] chunk = new byte[Math.Min(ChunkSize, image.Length - offset)];
                Buffer.BlockCopy(image, offset, chunk, 0, chunk.Length);
                foreach (byte b in chunk) checksum += b;
                if (!m_CommonAPILib.SendCommand(command, startAddress + offset, chunk))
                    return false;
            }
            // closing command: total size and checksum, no data
            return m_CommonAPILib.SendCommand(command, startAddress + image.Length, image.Length, checksum);
        }
    }
}
