/*
 * Tests SMTP settings by sending one message through a MailDelivery from the factory; any failure
 * while creating or sending becomes an SmtpConnectionException wrapping the original, so a call
 * that returns always returns true.
 */
using Jalridex.Mddso.MdcsCommon.Smtp;
using jalridex.mdss.database.common;

namespace Jalridex.Mddso.Notifications.Smtp;

internal class SmtpTest(IMailDeliveryFactory mailDeliveryFactory, IManagedAesFactory managedAesFactory) : ISmtpTest
{
    public async Task<bool> TestSmtpAsync(global::Mddso.Common.Data.Entities.Smtp smtpConfig, EmailMessage emailMessage, CancellationToken cancellationToken = default)
    {
        try
        {
            await mailDeliveryFactory.CreateMailDelivery(managedAesFactory, smtpConfig, emailMessage).SendAsync(cancellationToken);
        }
        catch (Exception exception)
        {
            throw new SmtpConnectionException(exception.Message, exception);
        }
        return true;
    }
}
