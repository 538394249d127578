/*
 * Maps an EmailNotificationType to the IEmailBuilderService that builds that kind of email.
 */
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services.Interfaces;

namespace Jalridex.Mddso.Notifications.Factories.Interfaces;

internal interface IEmailBuilderFactory
{
    IEmailBuilderService CreateEmailBuilderService(EmailNotificationType emailType);
}
