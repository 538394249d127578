/*
 * Creates a new EmailBuilderService for each requested email notification type, every one sharing
 * the single injected template builder.
 */
using Jalridex.Mddso.Notifications.Factories.Interfaces;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using Jalridex.Mddso.Notifications.Smtp;

namespace Jalridex.Mddso.Notifications.Factories;

internal class EmailBuilderFactory(IEmailTemplateBuilder emailTemplateBuilder) : IEmailBuilderFactory
{
    public IEmailBuilderService CreateEmailBuilderService(EmailNotificationType emailType) => new EmailBuilderService(emailType, emailTemplateBuilder);
}
