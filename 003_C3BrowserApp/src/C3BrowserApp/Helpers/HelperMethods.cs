/*
 * Copies the text of an uploaded form file into TempFile.json under the LogFiles folder of the app
 * data folder, replacing any earlier copy.
 */
using AppFrameWork;
using System.IO;
using Microsoft.AspNetCore.StaticFiles;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;

namespace C3BrowserApp.Helpers
{
    public class HelperMethods
    {
        public HelperMethods()
        {
        }

        public void SAVEJSONfileData(IFormFile file)
        {
            string result = "";
            var fileName = AppFrameWork.FWAppObj.FWHost.AppDataFolder + @"\LogFiles\TempFile.json";

            StringBuilder sb = new StringBuilder();
            using (var readerStreem = new StreamReader(file.OpenReadStream()))
            {
                // Peek returns -1 at end of stream; AppendLine ends every line, the last included,
                // with Environment.NewLine, and WriteLine below adds one more.
                while (readerStreem.Peek() >= 0)
                    sb.AppendLine(readerStreem.ReadLine());
            }

            result = sb.ToString(0, sb.Length);

            using (var writer = new StreamWriter(fileName, false))
            {
                writer.WriteLine(result);
            }
        }


    }
}
