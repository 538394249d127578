/*
 * Creates an EventHandlerService per email notification type, passing on the injected database
 * context and the email, mail-delivery and AES factories. Every service made by one factory
 * instance therefore shares that context.
 */
using Jalridex.Mddso.Notifications.Factories.Interfaces;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using Jalridex.Mddso.Notifications.Smtp;
using jalridex.mdss.database.common;
using Mddso.Common.Data.Context;

namespace Jalridex.Mddso.Notifications.Factories;

internal class EventHandlerFactory(MddsoDbContext context, IEmailDetailsFactory emailDetailsFactory, IMailDeliveryFactory mailDeliveryFactory,
    IManagedAesFactory managedAesFactory) : IEventHandlerFactory
{
    public IEventHandlerService CreateEventHandlerService(EmailNotificationType emailType)
        => new EventHandlerService(emailType, context, emailDetailsFactory, mailDeliveryFactory, managedAesFactory);
}
