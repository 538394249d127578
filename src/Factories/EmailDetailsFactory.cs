/*
 * Supplies the parts of a notification email: the MIME body from a builder made per type, the
 * optional report attachment, and fixed or scan-based subject lines.
 */
using Jalridex.Mddso.Notifications.Factories.Interfaces;
using Jalridex.Mddso.Notifications.Models;
using jalridex.mdss.eventbus.common;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Projections;
using MimeKit;

namespace Jalridex.Mddso.Notifications.Factories;

internal class EmailDetailsFactory(IEmailBuilderFactory emailBuilderFactory) : IEmailDetailsFactory
{
    /// <summary>
    /// A fresh builder is created for the type on every call, so no builder state carries over
    /// between emails.
    /// </summary>
    public Task<MimeEntity> GetEmailTemplate(EmailNotificationType emailNotificationType, global::Mddso.Common.Data.Entities.Smtp smtpConfig,
        EventBusInternalMessage eventBusInternalMessage, List<AttachmentFile> emailAttachments = null, CancellationToken cancellationToken = default)
        => emailBuilderFactory.CreateEmailBuilderService(emailNotificationType).GetEmailTemplate(eventBusInternalMessage, smtpConfig, emailAttachments, cancellationToken);

    /// <summary>
    /// Attaches the scan report only when the SMTP settings ask for it and the scan has a report
    /// path. The whole file is read into a MemoryStream named after the file. Otherwise the result
    /// is null rather than an empty list.
    /// </summary>
    public async Task<List<AttachmentFile>?> GetEmailAttachments(ScanComposite scan, global::Mddso.Common.Data.Entities.Smtp? smtpConfig,
        CancellationToken cancellationToken = default)
        => smtpConfig.AttachReport && scan.ReportPath != null
            ? [new AttachmentFile(Path.GetFileName(scan.ReportPath), new MemoryStream(await File.ReadAllBytesAsync(scan.ReportPath, cancellationToken)))]
            : null;

    /// <summary>
    /// For scan name Weekly this gives "Scan report: Weekly"; a null scanExtProps leaves nothing
    /// after the colon.
    /// </summary>
    public string GetEmailSubject(AdditionalProperties scanExtProps) => $"Scan report: {scanExtProps?.ScanName}";

    public string GetEmailSubjectForFile(AdditionalProperties? scanExtProps, FileDto file) => $"File scan report: {file.Name} ({scanExtProps?.ScanName})";

    public string GetEmailSubjectForResetPassword() => "Reset your password";

    public string GetEmailSubjectForResetPasswordCompleted() => "Your password was reset";

    public string GetEmailSubjectForSmtpTest() => "SMTP settings test";
}
