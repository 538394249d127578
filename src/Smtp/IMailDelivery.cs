/*
 * SendAsync takes no message, so each delivery carries its message from the moment it is created.
 */
namespace Jalridex.Mddso.Notifications.Smtp;

public interface IMailDelivery
{
    Task SendAsync(CancellationToken cancellationToken = default);
}
