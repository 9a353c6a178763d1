/*
 * Name and value of one HTTP request header carried in PdfData.
 */
namespace invoice_directprint
{
    class HeaderData
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
