/*
 * Certificate file path and expiration date read by setup_server.
 */
namespace invoice_directprint
{
    class LicenseInfo
    {
        public string cert_file_path = "";
        public string expiration_date = "";
    }
}
