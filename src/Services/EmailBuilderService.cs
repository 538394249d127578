/*
 * Builds the MIME body of a notification email from the event's headers and a template chosen by
 * email type. Every header becomes a merge field of the same name, and the type selects both the
 * template and the builder method that fills it.
 */
using Jalridex.Mddso.Notifications.EventBus.Constants;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using Jalridex.Mddso.Notifications.Smtp;
using jalridex.mdss.core.infrastructure;
using jalridex.mdss.eventbus.common;
using MimeKit;

namespace Jalridex.Mddso.Notifications.Services;

internal class EmailBuilderService(EmailNotificationType emailType, IEmailTemplateBuilder emailTemplateBuilder) : IEmailBuilderService
{
    public async Task<MimeEntity> GetEmailTemplate(EventBusInternalMessage eventBusInternalMessage, global::Mddso.Common.Data.Entities.Smtp smtpConfig,
        List<AttachmentFile>? emailAttachments = null, CancellationToken cancellationToken = default)
    {
        var headers = eventBusInternalMessage.MimeHeaders;
        // Templates therefore refer to header keys, such as the recipients and scan name set by
        // NotificationOperator.
        var mergeFields = headers.Select(header => new MergeField(header.Key, header.Value)).ToList();
        // ReportGenerated parses the VendorType header and throws if it is missing or not a vendor
        // name. ObjectPostProcessed merges here because that builder overload does no merging
        // itself. Every type other than the first three falls to the reset-password-completed
        // template.
        return emailType switch
        {
            EmailNotificationType.ReportGenerated => emailTemplateBuilder.CreateEmailTemplate(Enum.Parse<StorageVendorType>(headers[MimeHeaders.VendorType]),
                mergeFields, [], "", "", await EmailTemplateBuilder.ReadTemplate(EmailTemplateName.ReportGenerated, cancellationToken), emailAttachments),
            EmailNotificationType.ObjectPostProcessedEvent => emailTemplateBuilder.CreateEmailTemplate(
                EmailTemplateBuilder.Merge(await EmailTemplateBuilder.ReadTemplate(EmailTemplateName.ObjectPostProcessed, cancellationToken), mergeFields), []),
            EmailNotificationType.ResetPassword => emailTemplateBuilder.CreateResetPasswordEmailTemplate(
                await EmailTemplateBuilder.ReadTemplate(EmailTemplateName.ResetPassword, cancellationToken), mergeFields, []),
            _ => emailTemplateBuilder.CreateResetPasswordEmailTemplate(
                await EmailTemplateBuilder.ReadTemplate(EmailTemplateName.ResetPasswordCompleted, cancellationToken), mergeFields, [])
        };
    }
}
