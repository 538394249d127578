/*
 * Declares a test of an SMTP configuration against a recipient address, with the result reported
 * as a bool.
 */
using Mddso.Common.Data.Entities;
using Jalridex.Mddso.Notifications.Smtp;

namespace Jalridex.Mddso.Notifications.Helpers;

public interface ISmtpConfigTester
{
    Task<bool> TestSmtpConfig(global::Mddso.Common.Data.Entities.Smtp smtpConfig, string recipient, CancellationToken cancellationToken = default);
}
