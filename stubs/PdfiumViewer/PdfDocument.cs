// 代用: PdfiumViewer の PdfDocument（src/ が使うメンバーのみ）。bblanchon.PDFium.Linux の libpdfium を呼ぶ。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        [DllImport("pdfium")] private static extern void FPDF_InitLibrary();
        [DllImport("pdfium")] private static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, string password);
        [DllImport("pdfium")] private static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport("pdfium")] private static extern int FPDF_GetPageCount(IntPtr document);
        [DllImport("pdfium")] private static extern int FPDF_GetPageSizeByIndex(IntPtr document, int index, out double width, out double height);
        [DllImport("pdfium")] private static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
        [DllImport("pdfium")] private static extern void FPDF_ClosePage(IntPtr page);
        [DllImport("pdfium")] private static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr first_scan, int stride);
        [DllImport("pdfium")] private static extern void FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);
        [DllImport("pdfium")] private static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, int flags);
        [DllImport("pdfium")] private static extern void FPDFBitmap_Destroy(IntPtr bitmap);

        private const int FPDFBitmap_BGRA = 4;
        private const int FPDF_ANNOT = 0x01;
        private const int FPDF_PRINTING = 0x800;

        static PdfDocument()
        {
            FPDF_InitLibrary();
        }

        // pdfium は読み込んだデータを文書が開いている間参照するため、確保したまま持つ
        private readonly IntPtr data;
        private readonly IntPtr document;

        private PdfDocument(byte[] bytes)
        {
            data = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, data, bytes.Length);
            document = FPDF_LoadMemDocument(data, bytes.Length, null);
            if (document == IntPtr.Zero)
            {
                Marshal.FreeHGlobal(data);
                // A file pdfium cannot open raises IOException here, whereas PdfiumViewer raises
                // its own PdfException.
                throw new IOException("PDFを読み込めません。");
            }

            PageCount = FPDF_GetPageCount(document);
            PageSizes = new List<SizeF>();
            for (int i = 0; i < PageCount; i++)
            {
                FPDF_GetPageSizeByIndex(document, i, out double width, out double height);
                PageSizes.Add(new SizeF((float)width, (float)height));
            }
        }

        public static PdfDocument Load(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return new PdfDocument(memory.ToArray());
            }
        }

        public int PageCount { get; }

        // ページの大きさ（ポイント）
        public IList<SizeF> PageSizes { get; }

        public Image Render(int page, int width, int height, float dpiX, float dpiY, bool forPrinting)
        {
            var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            image.SetResolution(dpiX, dpiY);
            BitmapData bits = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            IntPtr bitmap = FPDFBitmap_CreateEx(width, height, FPDFBitmap_BGRA, bits.Scan0, bits.Stride);
            IntPtr pdf_page = FPDF_LoadPage(document, page);
            try
            {
                FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
                FPDF_RenderPageBitmap(bitmap, pdf_page, 0, 0, width, height, 0, FPDF_ANNOT | (forPrinting ? FPDF_PRINTING : 0));
            }
            finally
            {
                FPDF_ClosePage(pdf_page);
                FPDFBitmap_Destroy(bitmap);
                image.UnlockBits(bits);
            }
            return image;
        }

        public void Dispose()
        {
            FPDF_CloseDocument(document);
            Marshal.FreeHGlobal(data);
        }
    }
}
