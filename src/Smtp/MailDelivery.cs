/*
 * Sends one email over SMTP with MailKit: builds the message from the configured sender and the
 * given recipients, connects, authenticates when a username is set, sends, then disconnects.
 */
using jalridex.mdss.database.common;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace Jalridex.Mddso.Notifications.Smtp;

internal class MailDelivery(IManagedAesFactory managedAesFactory, global::Mddso.Common.Data.Entities.Smtp smtpConfig, EmailMessage emailMessage) : IMailDelivery
{
    public async Task SendAsync(CancellationToken cancellationToken = default)
    {
        var message = new MimeMessage { Subject = emailMessage.Subject, Body = emailMessage.Body };
        // The sender must parse as a single mailbox, or MimeKit throws.
        message.From.Add(MailboxAddress.Parse(smtpConfig.Sender));
        // To may hold several addresses, all parsed into the recipient list.
        message.To.AddRange(InternetAddressList.Parse(emailMessage.To));
        using var client = new SmtpClient();
        // Auto lets MailKit choose SSL or STARTTLS based on the port and server capabilities.
        await client.ConnectAsync(smtpConfig.Host, smtpConfig.Port, SecureSocketOptions.Auto, cancellationToken);
        // The stored password is decrypted only when a username is configured.
        if (!string.IsNullOrEmpty(smtpConfig.Username))
            await client.AuthenticateAsync(smtpConfig.Username, managedAesFactory.Create().Decrypt(smtpConfig.Password), cancellationToken);
        await client.SendAsync(message, cancellationToken);
        // Passing true sends QUIT before closing the connection.
        await client.DisconnectAsync(true, cancellationToken);
    }
}
