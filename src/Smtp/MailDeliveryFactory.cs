/*
 * Builds a MailDelivery from the AES factory, SMTP settings and message it is given, passing all
 * three through unchanged.
 */
using jalridex.mdss.database.common;

namespace Jalridex.Mddso.Notifications.Smtp;

internal class MailDeliveryFactory : IMailDeliveryFactory
{
    public IMailDelivery CreateMailDelivery(IManagedAesFactory managedAesFactory, global::Mddso.Common.Data.Entities.Smtp smtpConfig, EmailMessage emailMessage)
        => new MailDelivery(managedAesFactory, smtpConfig, emailMessage);
}
