/*
 * Builds an IMailDelivery bound to one SMTP config and one EmailMessage, given an
 * IManagedAesFactory instance.
 */
using Mddso.Common.Data.Entities;
using jalridex.mdss.database.common;

namespace Jalridex.Mddso.Notifications.Smtp;

public interface IMailDeliveryFactory
{
    IMailDelivery CreateMailDelivery(IManagedAesFactory managedAesFactory,
        global::Mddso.Common.Data.Entities.Smtp smtpConfig,
        EmailMessage emailMessage);
}
