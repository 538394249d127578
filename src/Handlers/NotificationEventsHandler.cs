/*
 * Entry point for notification work. Email events run through an EventHandlerService for their
 * type with the first SMTP configuration. The SMTP and Teams connection tests report success as a
 * bool.
 */
using Jalridex.Mddso.Notifications.Factories;
using Jalridex.Mddso.Notifications.Factories.Interfaces;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Jalridex.Mddso.Notifications.Helpers;
using Jalridex.Mddso.Notifications.Models;
using jalridex.mdss.eventbus.common;
using Mddso.Common.Data.Context;
using Mddso.Common.Events;
using Mddso.Common.Events.Teams;
using Microsoft.EntityFrameworkCore;

namespace Jalridex.Mddso.Notifications.Handlers;

internal class NotificationEventsHandler(MddsoDbContext context, IEventHandlerFactory eventHandlerFactory, ISmtpConfigTester smtpConfigTester,
    ITeamsEventHandler teamsEventHandler, ITeamsCardFactory teamsCardFactory) : INotificationEventsHandler
{
    /// <summary>
    /// FirstAsync throws InvalidOperationException when no SMTP row exists, so no email event is
    /// processed without one. With several rows, the first one returned is used.
    /// </summary>
    public async Task ProcessEvent(EventBusInternalMessage eventBusInternalMessage, EmailNotificationType emailNotificationType, CancellationToken cancellationToken = default)
        => await eventHandlerFactory.CreateEventHandlerService(emailNotificationType)
            .ProcessEvent(eventBusInternalMessage, await context.Smtps.FirstAsync(cancellationToken), cancellationToken);

    public Task<bool> TestSmtpConnection(TestSmtpRpcEvent testSmtpEvent, CancellationToken cancellationToken)
        => smtpConfigTester.TestSmtpConfig(testSmtpEvent.SmtpConfig, testSmtpEvent.Recipient, cancellationToken);

    public async Task<bool> TestTeamsConnection(TestTeamsConnectionEvent testTeamsConnectionEvent, CancellationToken cancellationToken)
    {
        var teams = testTeamsConnectionEvent.TeamsConnection;
        try
        {
            // Only HttpRequestException turns into false; any other exception propagates to the
            // caller.
            await teamsEventHandler.SendTeamsCard(teams, teamsCardFactory.CreateTeamsCardForTestConnection(teams, testTeamsConnectionEvent.TestType, testTeamsConnectionEvent),
                cancellationToken);
            return true;
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }
}
