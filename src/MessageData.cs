/*
 * JSON envelope for WebSocket messages: command selects handling, message holds payload.
 */
namespace invoice_directprint
{
    class MessageData
    {
        public string command { get; set; }
        public string message { get; set; }
    }
}
