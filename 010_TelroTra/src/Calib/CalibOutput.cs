/*
 * Writes calibration results into a text template of a block sheet and saves it as a timestamped
 * CSV. Write walks the flat list built by BBCalibration, finds the sheet's CHANNEL_NO row whose
 * fourth field equals the channel number, fills the fourth field of the rows below with successive
 * values until the sheet's ";" row, and repeats for the next channel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelroTra.SysData;
using System.IO;
using System.Diagnostics;

namespace TelroTra.Calib
{
    public class CalibOutput
    {
        private DateTime dateTime;
        private readonly CalibrationBlockSheet calibSheet;

        public CalibOutput()
        {
            
            calibSheet = new CalibrationBlockSheet(); 
        }
        /// <summary>
        /// Fills the calibration block sheet with the measured values and writes it to a
        /// file named after the serial number and the current date and time
        /// </summary>
        /// <param name="input">Adc channel numbers, each followed by its values and a ";" separator</param>
        /// <param name="calibSheet">Calibration block sheet with rows separated by '|'</param>
        public void Write(List<string> input, string SerialNumber,string calibSheet)
        {
            string folderPath = "C:\\BRIVATRA\\Calibration\\";
            
            dateTime = DateTime.Now;
            // Year followed by zero-padded month, day, hour, minute and second, each preceded by
            // "_"; with the "_" added after the serial number the name has a double underscore
            // there.
            string fileTimeStamp = string.Format("_{0}_{1}_{2}_{3}_{4}_{5}", dateTime.Year, dateTime.Month.ToString("D2"), dateTime.Day.ToString("D2"), dateTime.Hour.ToString("D2"), dateTime.Minute.ToString("D2"), dateTime.Second.ToString("D2"));
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            String fileURL = folderPath + "Calibration_" + SerialNumber + "_" + fileTimeStamp + ".csv";
            // The sheet is one string whose rows are separated by '|' and whose fields are
            // separated by ','.
            string[] SheetArray = calibSheet.Split('|');

            for (int j = 0; j < input.Count; j++)
            {
                for (int i = 0; i < SheetArray.Length; i++)
                {
                    string[] datalog = SheetArray[i].Split(',');
                    // Only six-field rows are considered; filled rows gain a trailing comma and so
                    // no longer match.
                    if (datalog.Length != 6) continue;
                    // The search continues downward from the current row, so a later channel is
                    // found only if its block lies further down the sheet; an unmatched entry is
                    // dropped by the outer loop and the scan restarts from the first row.
                    if (datalog[0] == "CHANNEL_NO" && datalog[3] == input[j])
                    {
                        // Skips the channel number in the input and the header row plus one row
                        // below it in the sheet.
                        j++;
                        i = i + 2;

                        try
                        {
                            do
                            {

                                string[] lineOfText = SheetArray[i].Split(',');
                                string[] lineOfText1 = SheetArray[i + 1].Split(',');
                                lineOfText[3] = input[j];
                                SheetArray[i] = "";
                                foreach (var word in lineOfText)
                                {
                                    SheetArray[i] += word + ",";
                                }
                                i++;
                                j++;
                                // Stops when the next sheet row holds ";", leaving i on that row
                                // and j on the input's ";", which the increments below step past.
                                if (lineOfText1[3] == ";")
                                {
                                    break;
                                }
                            } while (j < input.Count);
                        }
                        catch (Exception e)
                        {
                            HelperModule.Debug("CalibOutput.Write() :", e);
                        }
                        // Steps past the ";" row in the sheet and the ";" entry in the input.
                        i++;
                        j++;
                    } // if calib channel number equals with file reading chanel number

                    if (!(j < input.Count))
                    {
                        break;
                    }
                } // block sheet loop
                
            }
            // Appends rather than overwrites, although the timestamp to the second usually gives a
            // new file.
            using (StreamWriter outputFile = File.AppendText(fileURL))
            {
                foreach (string line in SheetArray)
                {
                    outputFile.WriteLine(line);
                }
                outputFile.Close();
            };
            MessageBox.Show("Calibration done \nFile located at : \n"+ fileURL);
            // Opens the output folder in the shell after the message box is closed.
            Process.Start(folderPath);
        }


    } // class
}
