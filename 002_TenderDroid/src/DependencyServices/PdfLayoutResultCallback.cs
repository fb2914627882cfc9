using System;
using Android.OS;
using Android.Print;
using Android.Runtime;
using Java.IO;

namespace Tender.Droid.DependencyServices
{
    /// <summary>
    /// Like PdfWriteResultCallback, this sits in the android.print package so that it can call
    /// the callback's package-private constructor.
    /// </summary>
    [Register("android/print/PdfLayoutResult")]
    public class PdfLayoutResultCallback : PrintDocumentAdapter.LayoutResultCallback
    {
        PrintDocumentAdapter _Adapter;
        private readonly File _pdfFile;

        public PdfLayoutResultCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The Java peer is made through the no-argument constructor, which this one gives the
        /// Java side.
        /// </summary>
        public unsafe PdfLayoutResultCallback() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle == IntPtr.Zero)
            {
                var reference = JniPeerMembers.InstanceMethods.StartCreateInstance("()V", GetType(), null);
                SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance("()V", this, null);
            }
        }

        public PdfLayoutResultCallback(File pdfFile, PrintDocumentAdapter adapter) : this()
        {
            _pdfFile = pdfFile;
            _Adapter = adapter;
        }

        /// <summary>
        /// Writes every page to the file; PdfWriteResultCallback then opens the print dialog.
        /// </summary>
        public override void OnLayoutFinished(PrintDocumentInfo info, bool changed)
        {
            base.OnLayoutFinished(info, changed);
            _Adapter.OnWrite(new[] { PageRange.AllPages }, ParcelFileDescriptor.Open(_pdfFile, ParcelFileMode.ReadWrite), new CancellationSignal(), new PdfWriteResultCallback(_pdfFile, _Adapter));
        }
    }
}
