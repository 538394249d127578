/*
 * Reports whether a notification was sent.
 */
namespace Jalridex.Mddso.Notifications.Services;

public record SendNotificationResult(bool Sent);
