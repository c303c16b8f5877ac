// Stand-in for Xamarin.Essentials' Email: prints the message the phone's mail app would be given.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps only Subject, Body and To; the real class also has Cc, Bcc, BodyFormat and
    /// Attachments.
    /// </summary>
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var to = message.To == null ? string.Empty : string.Join(", ", message.To);
            Console.Out.WriteLine("[email] to: " + to + ", subject: " + message.Subject);

            var body = (message.Body ?? string.Empty).Replace("\r\n", "\n").TrimEnd('\n');
            foreach (var line in body.Split('\n'))
                Console.Out.WriteLine(line);

            return Task.CompletedTask;
        }
    }
}
