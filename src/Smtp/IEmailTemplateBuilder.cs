using MimeKit;
using jalridex.mdss.core.infrastructure;
using Jalridex.Mddso.Notifications.Models;

namespace Jalridex.Mddso.Notifications.Smtp;

/// <summary>
/// Either a finished template or one chosen by vendor type. Attachments are passed only to the
/// vendor-type form.
/// </summary>
public interface IEmailTemplateBuilder
{
    /// <summary>
    /// Creates an email given a complete template with merge fields replaced
    /// </summary>
    /// <param name="imageMergeFields">Link embedded images</param>
    MimeEntity CreateEmailTemplate(string emailTemplate, IEnumerable<MergeField> imageMergeFields);

    /// <summary>
    /// Creates an email given merge fields, the template is determined based on the vendor type
    /// </summary>
    /// <param name="imageMergeFields">Link embedded images</param>
    MimeEntity CreateEmailTemplate(StorageVendorType vendorType, IEnumerable<MergeField> mergeFields, IEnumerable<MergeField> imageMergeFields,
        string highRiskAccountsXPath, string topRiskFilesXPath, string emailBody, List<AttachmentFile>? emailAttachments = null);

    /// <summary>
    /// The reset-password form takes its own template and merge fields, with no vendor type, XPaths
    /// or attachments.
    /// </summary>
    MimeEntity CreateResetPasswordEmailTemplate(string emailTemplate, IEnumerable<MergeField> mergeFields,
        IEnumerable<MergeField> imageMergeFields);
}
