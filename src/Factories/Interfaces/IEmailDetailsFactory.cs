using MimeKit;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Projections;
using jalridex.mdss.core.infrastructure;
using jalridex.mdss.eventbus.common;
using Jalridex.Mddso.Notifications.Models;

namespace Jalridex.Mddso.Notifications.Factories.Interfaces;

/// <summary>
/// The SMTP parameters are written as global::Mddso.Common.Data.Entities.Smtp because, inside this
/// namespace, the bare name Smtp resolves to the Jalridex.Mddso.Notifications.Smtp namespace before
/// any using directive is considered. GetEmailAttachments has a nullable return type, so callers
/// must check for null before passing the result on. GetEmailTemplate accepts that list as an
/// optional argument that defaults to null. The subject methods for reset password and the SMTP
/// test take no arguments. The file subject accepts null scan properties but takes the file itself
/// as non-nullable.
/// </summary>
public interface IEmailDetailsFactory
{
    /// <summary>
    /// Gets an email object to be sent for a remediation event
    /// </summary>
    /// <param name="emailNotificationType">Email type enum</param>
    /// <param name="smtpConfig">SMTP config to embed a subject</param>
    /// <param name="eventBusInternalMessage">EventBusInternalMessage object of the remediation event</param>
    /// <param name="cancellationToken">Cancellation token, comes from the event handler</param>
    /// <param name="emailAttachments">List of email attachments to attach to the email from where the report will be extracted from</param>
    /// <returns>Metadata of the email, includes attachments <see cref="MimeEntity"/></returns>
    Task<MimeEntity> GetEmailTemplate(EmailNotificationType emailNotificationType, global::Mddso.Common.Data.Entities.Smtp smtpConfig,
        EventBusInternalMessage eventBusInternalMessage, List<AttachmentFile> emailAttachments = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Fetches email attachments given a fileId and does all the processing of syntax and checking if there are any malicious files extracted and zipped
    /// </summary>
    /// <param name="scan">Scan details</param>
    /// <param name="cancellationToken">Cancellation token, comes from the event handler</param>
    /// <param name="smtpConfig">SMTP config for policy settings about attaching the report or not, note that the passed object should never be null</param>
    /// <returns>List of attachment files as a streamable structure <see cref="AttachmentFile"/></returns>
    Task<List<AttachmentFile>?> GetEmailAttachments(ScanComposite scan, global::Mddso.Common.Data.Entities.Smtp? smtpConfig, CancellationToken cancellationToken = default);
    /// <summary>
    /// Gets the subject of the email for received scan reports
    /// </summary>
    /// <param name="scanExtProps">Additional properties of the scan</param>
    /// <returns>Email subject</returns>
    string GetEmailSubject(AdditionalProperties scanExtProps);

    /// <summary>
    /// Gets the subject of the email for received file scan reports
    /// </summary>
    /// <param name="scanExtProps">Additional properties of the scan</param>
    /// <param name="file">The file needed for getting some file additional properties</param>
    /// <returns>Email subject</returns>
    string GetEmailSubjectForFile(AdditionalProperties? scanExtProps, FileDto file);
    /// <summary>
    /// Gets the subject of the email for reset password
    /// </summary>
    /// <returns>Email subject</returns>
    string GetEmailSubjectForResetPassword();

    /// <summary>
    /// Gets the subject of the email for reset password completed
    /// </summary>
    /// <returns>Email subject</returns>
    string GetEmailSubjectForResetPasswordCompleted();

    /// <summary>
    /// Gets the subject of the email for testing SMTP settings
    /// </summary>
    /// <returns>Email subject</returns>
    string GetEmailSubjectForSmtpTest();
}
