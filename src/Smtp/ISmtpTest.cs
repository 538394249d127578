using Jalridex.Mddso.MdcsCommon.Smtp;
using Mddso.Common.Data.Entities;

namespace Jalridex.Mddso.Notifications.Smtp;

/// <summary>
/// Connection errors arrive as SmtpConnectionException, so callers catch it in addition to checking
/// the result.
/// </summary>
public interface ISmtpTest
{
    /// <summary>
    /// Given the smtp configuration for connecting to a server it will test the connection
    /// </summary>
    /// <param name="smtpConfig">Configuration to be used for connecting to the SMTP server</param>
    /// <exception cref="SmtpConnectionException">Thrown in case of any exception in connection</exception>
    Task<bool> TestSmtpAsync(global::Mddso.Common.Data.Entities.Smtp smtpConfig, EmailMessage emailMessage, CancellationToken cancellationToken = default);
}
