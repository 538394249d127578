/*
 * Gives each new SmtpTest the mail delivery factory and AES factory it was constructed with.
 */
using jalridex.mdss.database.common;

namespace Jalridex.Mddso.Notifications.Smtp;

internal class SmtpTestFactory(IMailDeliveryFactory mailDeliveryFactory, IManagedAesFactory managedAesFactory) : ISmtpTestFactory
{
    public ISmtpTest CreateSmtpTest() => new SmtpTest(mailDeliveryFactory, managedAesFactory);
}
