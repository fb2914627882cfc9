// Stand-in for Xamarin.Essentials.Email and EmailMessage: the composed message is reported through
// DeviceRequests.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens the phone's mail composer.
    /// </summary>
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            var to = message?.To == null ? string.Empty : string.Join(", ", message.To);
            DeviceRequests.Raise("E-mail composed to " + to + ": " + message?.Subject);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The draft handed to the mail composer.
    /// </summary>
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }
}
