/*
 * Builds MIME email bodies from HTML templates on disk. ReadTemplate loads a named template, Merge
 * fills its placeholders, and every public builder ends in Build, which adds linked images and
 * attachments.
 */
using Jalridex.Mddso.Notifications.Models;
using jalridex.mdss.core.infrastructure;
using MimeKit;

namespace Jalridex.Mddso.Notifications.Smtp;

internal class EmailTemplateBuilder : IEmailTemplateBuilder
{
    /// <summary>
    /// Name X reads Templates/Email/X.html under the application's base directory.
    /// </summary>
    public static Task<string> ReadTemplate(string templateName, CancellationToken cancellationToken)
        => File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "Templates", "Email", templateName + ".html"), cancellationToken);

    /// <summary>
    /// Replaces each {{Name}} in the template with the value of its merge field.
    /// </summary>
    public static string Merge(string template, IEnumerable<MergeField> mergeFields)
        => mergeFields.Aggregate(template, (text, field) => text.Replace("{{" + field.Name + "}}", field.Value));

    /// <summary>
    /// The template is used exactly as given, with no placeholder merging. Fields are merged in
    /// order, so a value containing another placeholder can be filled by a later field: with A set
    /// to "{{B}}" and B to "x", "Hi {{A}}" becomes "Hi x". A null value removes its placeholder.
    /// </summary>
    public MimeEntity CreateEmailTemplate(string emailTemplate, IEnumerable<MergeField> imageMergeFields) => Build(emailTemplate, imageMergeFields, null);

    /// <summary>
    /// Appends a StorageVendorType field, so templates can use {{StorageVendorType}} beside the
    /// caller's fields.
    /// </summary>
    public MimeEntity CreateEmailTemplate(StorageVendorType vendorType, IEnumerable<MergeField> mergeFields, IEnumerable<MergeField> imageMergeFields,
        string highRiskAccountsXPath, string topRiskFilesXPath, string emailBody, List<AttachmentFile>? emailAttachments = null)
        => Build(Merge(emailBody, mergeFields.Append(new MergeField(nameof(StorageVendorType), vendorType.ToString()))), imageMergeFields, emailAttachments);

    public MimeEntity CreateResetPasswordEmailTemplate(string emailTemplate, IEnumerable<MergeField> mergeFields, IEnumerable<MergeField> imageMergeFields)
        => Build(Merge(emailTemplate, mergeFields), imageMergeFields, null);

    /// <summary>
    /// Each image field's Value is a file path added as a linked resource whose content id is its
    /// Name, so the HTML can reference it as cid:Name; null attachments count as none.
    /// </summary>
    private static MimeEntity Build(string html, IEnumerable<MergeField> imageMergeFields, List<AttachmentFile> attachments)
    {
        var builder = new BodyBuilder { HtmlBody = html };
        foreach (var image in imageMergeFields)
            builder.LinkedResources.Add(image.Value).ContentId = image.Name;
        foreach (var attachment in attachments ?? [])
            builder.Attachments.Add(attachment.FileName, attachment.Content);
        return builder.ToMessageBody();
    }
}
