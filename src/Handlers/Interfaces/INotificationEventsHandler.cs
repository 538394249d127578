/*
 * Declares internal entry points for sending a notification of a given EmailNotificationType from
 * an event bus message, and for testing SMTP and Teams connections.
 */
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;
using Mddso.Common.Events;
using Mddso.Common.Events.Teams;
using Mddso.Common.Models;
using jalridex.mdss.core.infrastructure;
using jalridex.mdss.eventbus.common;
using Jalridex.Mddso.MdcsCommon;
using Jalridex.Mddso.Notifications.Models;

namespace Jalridex.Mddso.Notifications.Handlers.Interfaces;

internal interface INotificationEventsHandler
{
    Task ProcessEvent(EventBusInternalMessage eventBusInternalMessage, EmailNotificationType emailNotificationType, CancellationToken cancellationToken = default);
    /// <summary>
    /// Both connection tests report their outcome as a bool and, unlike ProcessEvent, require an
    /// explicit cancellation token.
    /// </summary>
    Task<bool> TestSmtpConnection(TestSmtpRpcEvent testSmtpEvent, CancellationToken cancellationToken);
    Task<bool> TestTeamsConnection(TestTeamsConnectionEvent testTeamsConnectionEvent, CancellationToken cancellationToken);
}
