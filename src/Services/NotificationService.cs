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
        Task.WhenAll(
            eventBus.SubscribeRpcToTestSmtpEvent(async (message, token) => new RpcResponse
                { Success = await InScope<INotificationEventsHandler, bool>(handler => handler.TestSmtpConnection(message, token)) }, cancellationToken),
            eventBus.SubscribeToResetPasswordEvent((message, token) => InScope<INotificationEventsHandler>(handler =>
                handler.ProcessEvent(message, EmailNotificationType.ResetPassword, token)), cancellationToken),
            eventBus.SubscribeToResetPasswordCompletedEvent((message, token) => InScope<INotificationEventsHandler>(handler =>
                handler.ProcessEvent(message, EmailNotificationType.ResetPasswordCompleted, token)), cancellationToken),
            eventBus.SubscribeToTestTeamsConnectionEvent(async (message, token) => new TestTeamsConnectionRpcResponse
                { Success = await InScope<INotificationEventsHandler, bool>(handler => handler.TestTeamsConnection(message, token)) }, cancellationToken),
            eventBus.SubscribeToReportGeneratedEvent((message, token) => InScope<IScanProcessingHandler>(handler => handler.HandleReportGenerated(message, token)),
                cancellationToken),
            eventBus.SubscribeToObjectPostProcessedEvent(HandleObjectPostProcessed, cancellationToken),
            eventBus.SubscribeToFilePostProcessedEvent(HandleObjectPostProcessed, cancellationToken),
            eventBus.SubscribeToScanReadyForExternalProcessingEvent((message, token) => InScope<IScanProcessingHandler>(handler =>
                handler.HandleScanReadyForExternalProcessing(message, token)), cancellationToken),
            eventBus.SubscribeToScanCompletedFanoutEvent(HandleScanCompleted, cancellationToken)
        ).GetAwaiter().GetResult();
    }

    private Task HandleObjectPostProcessed(ObjectPostProcessedEvent message, CancellationToken cancellationToken)
        => InScope<IScanProcessingHandler>(handler => handler.HandleObjectPostProcessed(message, cancellationToken));

    private async Task<ScanCompletedFanoutResponse> HandleScanCompleted(ScanCompletedFanoutEvent message, CancellationToken cancellationToken)
    {
        try
        {
            await InScope<INotificationOperator>(notificationOperator => notificationOperator.PopulateFileReuseCacheForScan(message.ScanId, cancellationToken));
            return new ScanCompletedFanoutResponse { Success = true };
        }
        catch (Exception exception)
        {
            return new ScanCompletedFanoutResponse { Message = exception.Message };
        }
    }

    private async Task<TResult> InScope<THandler, TResult>(Func<THandler, Task<TResult>> action)
    {
        await using var scope = scopeFactory.CreateAsyncScope();
        return await action(scope.ServiceProvider.GetRequiredService<THandler>());
    }

    private Task InScope<THandler>(Func<THandler, Task> action)
        => InScope<THandler, bool>(async handler => { await action(handler); return true; });
}
