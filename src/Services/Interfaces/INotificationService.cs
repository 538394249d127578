namespace Jalridex.Mddso.Notifications.Services.Interfaces;

/// <summary>
/// OnStarted returns void, so callers cannot await the listening it starts.
/// </summary>
internal interface INotificationService
{
    /// <summary>
    /// This callback is triggered once the service is started, it will start listening to events and handle different tasks
    /// </summary>
    void OnStarted(CancellationToken cancellationToken = default);
}
