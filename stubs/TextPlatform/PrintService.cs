// Stands in for the Android print service behind the app's IConvertToPDF (002_TenderDroid's ConvertToPDF).
using System;
using System.IO;
using Tender.DependencyServices;

namespace TextPlatform
{
    /// <summary>
    /// Keeps the HTML that the app prints under the file name the app gives, in TENDER_PRINT_DIR or
    /// else ./printed under the current directory, and shows the name on the screen.
    /// </summary>
    public sealed class PrintService : IConvertToPDF
    {
        /// <summary>
        /// The folder that printed documents go to.
        /// </summary>
        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("TENDER_PRINT_DIR");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Directory.GetCurrentDirectory(), "printed") : folder;
            }
        }

        /// <inheritdoc/>
        public void StrartConverting(string html, string filename)
        {
            var name = Path.GetFileName(string.IsNullOrEmpty(filename) ? "document.pdf" : filename);
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, name), html ?? string.Empty);
            Phone.Record("printed: " + name);
        }
    }
}
