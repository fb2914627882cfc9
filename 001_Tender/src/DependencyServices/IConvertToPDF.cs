namespace Tender.DependencyServices
{
    /// <summary>
    /// Turns HTML into a PDF file on the device and hands it to the print service.
    /// </summary>
    public interface IConvertToPDF
    {
        void StrartConverting(string html, string filename);
    }
}
