/*
 * Sends one notification email for an event. The email type decides the subject and, for scan
 * reports only, the attachments; the body then comes from the details factory, and a mail delivery
 * built for the SMTP configuration sends it.
 */
using Jalridex.Mddso.Notifications.EventBus.Constants;
using Jalridex.Mddso.Notifications.EventBus.Models;
using Jalridex.Mddso.Notifications.Factories.Interfaces;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using Jalridex.Mddso.Notifications.Smtp;
using jalridex.mdss.database.common;
using jalridex.mdss.eventbus.common;
using Mddso.Common.Data.Context;

namespace Jalridex.Mddso.Notifications.Services;

internal class EventHandlerService(EmailNotificationType emailType, MddsoDbContext context, IEmailDetailsFactory emailDetailsFactory,
    IMailDeliveryFactory mailDeliveryFactory, IManagedAesFactory managedAesFactory) : IEventHandlerService
{
    public async Task<SendNotificationResult> ProcessEvent(EventBusInternalMessage eventBusInternalMessage, global::Mddso.Common.Data.Entities.Smtp smtpConfig,
        CancellationToken cancellationToken = default)
    {
        // Attachments stay null except for scan reports.
        string subject;
        List<AttachmentFile> attachments = null;
        switch (emailType)
        {
            case EmailNotificationType.ReportGenerated:
                // The message must be a ReportGeneratedEvent here, or the cast throws.
                var scan = await context.Scans.FindAsync([((ReportGeneratedEvent)eventBusInternalMessage).ScanId], cancellationToken);
                subject = emailDetailsFactory.GetEmailSubject(scan.AdditionalProperties);
                attachments = await emailDetailsFactory.GetEmailAttachments(scan, smtpConfig, cancellationToken);
                break;
            case EmailNotificationType.ObjectPostProcessedEvent:
                var file = await context.Files.FindAsync([((ObjectPostProcessedEvent)eventBusInternalMessage).ObjectId], cancellationToken);
                var fileScan = await context.Scans.FindAsync([file.ScanId], cancellationToken);
                // A missing scan passes null properties to the subject builder instead of failing.
                subject = emailDetailsFactory.GetEmailSubjectForFile(fileScan?.AdditionalProperties, file);
                break;
            case EmailNotificationType.ResetPassword:
                subject = emailDetailsFactory.GetEmailSubjectForResetPassword();
                break;
            default:
                subject = emailDetailsFactory.GetEmailSubjectForResetPasswordCompleted();
                break;
        }

        var body = await emailDetailsFactory.GetEmailTemplate(emailType, smtpConfig, eventBusInternalMessage, attachments, cancellationToken);
        // The To header must be present; for scan and file emails
        // NotificationOperator.HandleEmailRemediation sets it.
        var emailMessage = new EmailMessage(eventBusInternalMessage.MimeHeaders[MimeHeaders.To], subject, body);
        // The AES factory is passed so delivery can decrypt the stored SMTP password.
        await mailDeliveryFactory.CreateMailDelivery(managedAesFactory, smtpConfig, emailMessage).SendAsync(cancellationToken);
        // Sent is true whenever this line is reached; delivery failures surface as exceptions, not
        // as false.
        return new SendNotificationResult(true);
    }
}
