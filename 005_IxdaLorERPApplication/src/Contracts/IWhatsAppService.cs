/*
 * Sends text, image or document messages to a phone number, each returning a WhatsAppResult. The
 * enum names the same three message kinds.
 */
namespace IxdaLor.ERP.Application.Contracts
{
    public interface IWhatsAppService
    {
        Task<WhatsAppResult> SendTextMessageAsync(string phoneNumber, string body);
        Task<WhatsAppResult> SendImageAsync(string phoneNumber, string imageSource, string caption = null);
        Task<WhatsAppResult> SendDocumentAsync(string phoneNumber, string documentSource, string filename);
    }

    public enum WhatsAppMessageType { Chat, Image, Document }
}
