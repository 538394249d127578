using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Jalridex.Mddso.Notifications.Services;

internal class NotificationService(IEventBusService eventBus, IServiceScopeFactory scopeFactory) : INotificationService
{
    public void OnStarted(CancellationToken cancellationToken = default)
    {
        Task.WhenAll(
        ).GetAwaiter().GetResult();
    }

    private async Task<TResult> InScope<THandler, TResult>(Func<THandler, Task<TResult>> action)
    {
        await using var scope = scopeFactory.CreateAsyncScope();
        return await action(scope.ServiceProvider.GetRequiredService<THandler>());
    }

    private Task InScope<THandler>(Func<THandler, Task> action)
        => InScope<THandler, bool>(async handler => { await action(handler); return true; });
}
