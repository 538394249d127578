/*
 * Checks an SMTP configuration by sending a test email built from the SMTP test template,
 * returning false when the connection fails.
 */
using Jalridex.Mddso.MdcsCommon.Smtp;
using Jalridex.Mddso.Notifications.Factories.Interfaces;
using Jalridex.Mddso.Notifications.Smtp;

namespace Jalridex.Mddso.Notifications.Helpers;

internal class SmtpConfigTester(ISmtpTestFactory smtpTestFactory, IEmailDetailsFactory emailDetailsFactory, IEmailTemplateBuilder emailTemplateBuilder) : ISmtpConfigTester
{
    public async Task<bool> TestSmtpConfig(global::Mddso.Common.Data.Entities.Smtp smtpConfig, string recipient, CancellationToken cancellationToken = default)
    {
        // The template is read outside the try block, so a missing template file throws instead of
        // returning false.
        var body = emailTemplateBuilder.CreateEmailTemplate(await EmailTemplateBuilder.ReadTemplate(EmailTemplateName.SmtpTest, cancellationToken), []);
        try
        {
            return await smtpTestFactory.CreateSmtpTest().TestSmtpAsync(smtpConfig, new EmailMessage(recipient, emailDetailsFactory.GetEmailSubjectForSmtpTest(), body), cancellationToken);
        }
        catch (SmtpConnectionException)
        {
            // Only connection failures become false; any other exception propagates to the caller.
            return false;
        }
    }
}
