using MimeKit;
using Mddso.Common.Data.Entities;
using Jalridex.Mddso.Notifications.Models;
using jalridex.mdss.eventbus.common;

namespace Jalridex.Mddso.Notifications.Services.Interfaces;

/// <summary>
/// The attachments are optional and default to null.
/// </summary>
public interface IEmailBuilderService
{
    /// <summary>
    /// Fetches the email template file for the event and then finds the merge fields within it and replaces it with the values passed through the event bus mime headers
    /// </summary>
    /// <param name="eventBusInternalMessage">The event message to be used for getting the mime headers</param>
    /// <param name="smtpConfig">Smtp config for showing the scan location in emails</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <param name="emailAttachments">The attachments to be attached with the email sent</param>
    /// <returns>The email template object with the merge fields replaced <see cref="MimeEntity"/></returns>
    Task<MimeEntity> GetEmailTemplate(EventBusInternalMessage eventBusInternalMessage,
        global::Mddso.Common.Data.Entities.Smtp smtpConfig,
        List<AttachmentFile>? emailAttachments = null,
        CancellationToken cancellationToken = default);
}
