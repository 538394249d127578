using jalridex.mdss.core.infrastructure;
using jalridex.mdss.eventbus.common;
using Mddso.Common.Data.Entities;

namespace Jalridex.Mddso.Notifications.Services.Interfaces;

/// <summary>
/// The SMTP config comes with each call and is not fixed when the service is built.
/// </summary>
public interface IEventHandlerService
{
    /// <summary>
    /// Processes an event and sends email notification
    /// </summary>
    /// <param name="eventBusInternalMessage">Event object to be passed <see cref="EventBusInternalMessage"/></param>
    /// <param name="smtpConfig">SMTP config to be used while prepaing the configuration to send emails <see cref="global::Mddso.Common.Data.Entities.Smtp"/></param>
    /// <param name="cancellationToken">Cancellation token to be able to handle late cancellation. This comes when the worker is in a closing state</param>
    Task<SendNotificationResult> ProcessEvent(EventBusInternalMessage eventBusInternalMessage, global::Mddso.Common.Data.Entities.Smtp smtpConfig, CancellationToken cancellationToken = default);
}
