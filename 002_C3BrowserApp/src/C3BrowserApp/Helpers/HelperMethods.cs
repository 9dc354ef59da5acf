using System.Text;
using AppFrameWork;
using AppFrameWork.BaseServiceStation;

namespace C3BrowserApp.Helpers
{
    public class HelperMethods
    {
        public HelperMethods()
        {

        }

        /// <summary>
        /// Saves the contents of a JSON file to a local file.
        /// </summary>
        /// <param name="file">The JSON file to save.</param>
        public void SAVEJSONfileData(Microsoft.AspNetCore.Http.IFormFile file)
        {
            var filter = "";
            // Every upload overwrites the same TempFile.json, so only the most recent file is
            // kept.
            string localPath = FWAppObj.FWHost.AppDataFolder + @"\LogFiles\TempFile.json";
            StringBuilder stringBuilder = new();
            using (StreamReader stream = new(file.OpenReadStream()))
            {
                // Reading line by line normalises line endings to the platform newline and adds
                // one after the last line.
                while (stream.Peek() >= 0)
                    stringBuilder.AppendLine(stream.ReadLine());
            }
            filter = stringBuilder.ToString(0, stringBuilder.Length);

            using StreamWriter outputFile = new(localPath, false);
            { outputFile.WriteLine(filter); }
        }

    }
}
