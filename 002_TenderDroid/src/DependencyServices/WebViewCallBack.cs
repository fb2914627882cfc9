using Android.Print;
using Android.Webkit;
using Java.IO;

namespace Tender.Droid.DependencyServices
{
    /// <summary>
    /// Once the page has loaded, lays it out on A4 through the WebView's print adapter; the
    /// layout callback then writes it to the PDF file.
    /// </summary>
    public class WebViewCallBack : WebViewClient
    {
        private readonly File _pdfFile;
        private readonly string _fileName;

        public WebViewCallBack(File pdfFile, string fileName)
        {
            _pdfFile = pdfFile;
            _fileName = fileName;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            PrintDocumentAdapter adapter = view.CreatePrintDocumentAdapter(_fileName);
            PrintAttributes attributes = new PrintAttributes.Builder()
                .SetMediaSize(PrintAttributes.MediaSize.IsoA4)
                .SetResolution(new PrintAttributes.Resolution("pdf", "pdf", 600, 600))
                .SetMinMargins(PrintAttributes.Margins.NoMargins)
                .Build();
            adapter.OnLayout(null, attributes, null, new PdfLayoutResultCallback(_pdfFile, adapter), null);
        }
    }
}
