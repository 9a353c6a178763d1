/*
 * Payload of print_ehiden3: pdf_data holds the PDF bytes in Base64, and the whole object is passed
 * to print.
 */
using System.Collections.Generic;

namespace invoice_directprint
{
    class PdfData
    {
        public string url { get; set; }
        public string user_agent { get; set; }
        public List<HeaderData> request_headers { get; set; }
        public string cookie { get; set; }
        public string encoded_body { get; set; }
        public string pdf_data { get; set; }
    }
}
