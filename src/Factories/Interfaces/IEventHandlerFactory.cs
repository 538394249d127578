using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services.Interfaces;

namespace Jalridex.Mddso.Notifications.Factories.Interfaces;

/// <summary>
/// This is the factory to be used to create a service that handles an event
/// This is to remove the needs of constructing the dependencies for the service every time that we are about to process a remediation event
/// This factory encapsulates all the necessary services and properties in the constructor
/// Different remediation response events might need different instances of services to use
/// </summary>
public interface IEventHandlerFactory
{
    /// <summary>
    /// Keyed by the same notification type as the email builder factory. Each call returns a
    /// service for that one type of event.
    /// </summary>
    IEventHandlerService CreateEventHandlerService(EmailNotificationType emailType);
}
