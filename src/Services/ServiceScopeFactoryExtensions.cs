using Microsoft.Extensions.DependencyInjection;

namespace Jalridex.Mddso.Notifications.Services;

/// <summary>
/// Each message is handled in a scope of its own, so that no two messages share a DbContext.
/// </summary>
internal static class ServiceScopeFactoryExtensions
{
    public static async Task<TResult> InScope<THandler, TResult>(this IServiceScopeFactory scopeFactory, Func<THandler, Task<TResult>> action)
    {
        await using var scope = scopeFactory.CreateAsyncScope();
        return await action(scope.ServiceProvider.GetRequiredService<THandler>());
    }

    public static Task InScope<THandler>(this IServiceScopeFactory scopeFactory, Func<THandler, Task> action)
        => scopeFactory.InScope<THandler, bool>(async handler => { await action(handler); return true; });
}
