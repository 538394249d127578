/*
 * Holds recipients, subject and MIME body for one outgoing email.
 */
using MimeKit;

namespace Jalridex.Mddso.Notifications.Smtp;

public record EmailMessage(string To, string Subject, MimeEntity Body);
