/*
 * Subscribes the service to its bus events once the host has started, and routes each message to a
 * handler resolved in a fresh scope through InScope. Two subscriptions are RPCs that answer with a
 * success flag, and object and file post-processed events share one handler. Scan-completed fanout
 * events fill NotificationOperator's reuse cache. Remediation events are wired last by their own
 * handler.
 */
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.EventBus.Models;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using Mddso.Common.Events;
using Mddso.Common.RpcResponses;
using Microsoft.Extensions.DependencyInjection;

namespace Jalridex.Mddso.Notifications.Services;

internal class NotificationService(IEventBusService eventBus, IServiceScopeFactory scopeFactory) : INotificationService
{
    public void OnStarted(CancellationToken cancellationToken = default)
    {
        // Nine subscriptions are started together and awaited synchronously, so the started
        // callback blocks until all are in place and rethrows if any fails.
        Task.WhenAll(
            eventBus.SubscribeRpcToTestSmtpEvent(async (message, token) => new RpcResponse
                { Success = await scopeFactory.InScope<INotificationEventsHandler, bool>(handler => handler.TestSmtpConnection(message, token)) }, cancellationToken),
            eventBus.SubscribeToResetPasswordEvent((message, token) => scopeFactory.InScope<INotificationEventsHandler>(handler =>
                handler.ProcessEvent(message, EmailNotificationType.ResetPassword, token)), cancellationToken),
            eventBus.SubscribeToResetPasswordCompletedEvent((message, token) => scopeFactory.InScope<INotificationEventsHandler>(handler =>
                handler.ProcessEvent(message, EmailNotificationType.ResetPasswordCompleted, token)), cancellationToken),
            eventBus.SubscribeToTestTeamsConnectionEvent(async (message, token) => new TestTeamsConnectionRpcResponse
                { Success = await scopeFactory.InScope<INotificationEventsHandler, bool>(handler => handler.TestTeamsConnection(message, token)) }, cancellationToken),
            eventBus.SubscribeToReportGeneratedEvent((message, token) => scopeFactory.InScope<IScanProcessingHandler>(handler => handler.HandleReportGenerated(message, token)),
                cancellationToken),
            eventBus.SubscribeToObjectPostProcessedEvent(HandleObjectPostProcessed, cancellationToken),
            eventBus.SubscribeToFilePostProcessedEvent(HandleObjectPostProcessed, cancellationToken),
            eventBus.SubscribeToScanReadyForExternalProcessingEvent((message, token) => scopeFactory.InScope<IScanProcessingHandler>(handler =>
                handler.HandleScanReadyForExternalProcessing(message, token)), cancellationToken),
            eventBus.SubscribeToScanCompletedFanoutEvent(HandleScanCompleted, cancellationToken)
        ).GetAwaiter().GetResult();
        // The remediation handler is scoped, so it is resolved from a scope created here, which is
        // disposed when OnStarted returns.
        using var scope = scopeFactory.CreateScope();
        scope.ServiceProvider.GetRequiredService<IMdssRemediationEventsHandler>().SubscribeToMdssRemediationEvents(cancellationToken);
    }

    private Task HandleObjectPostProcessed(ObjectPostProcessedEvent message, CancellationToken cancellationToken)
        => scopeFactory.InScope<IScanProcessingHandler>(handler => handler.HandleObjectPostProcessed(message, cancellationToken));

    /// <summary>
    /// Failures are reported in the fanout response instead of being thrown, with Success left
    /// unset and the exception text as the message.
    /// </summary>
    private async Task<ScanCompletedFanoutResponse> HandleScanCompleted(ScanCompletedFanoutEvent message, CancellationToken cancellationToken)
    {
        try
        {
            await scopeFactory.InScope<INotificationOperator>(notificationOperator => notificationOperator.PopulateFileReuseCacheForScan(message.ScanId, cancellationToken));
            return new ScanCompletedFanoutResponse { Success = true };
        }
        catch (Exception exception)
        {
            return new ScanCompletedFanoutResponse { Message = exception.Message };
        }
    }
}
