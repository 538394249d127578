/*
 * Checks mail sending through the running service: the SMTP test RPC against a listening port and
 * an unused one, and the two password-reset events, whose mails are then read back from the mail
 * directory by recipient.
 */
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.EventBus.Constants;
using Mddso.Common.Events;
using Mddso.Common.Events.ResetPassword;
using Mddso.Common.RpcResponses;
using Xunit;

namespace Tests;

/// <summary>
/// Adds no members; it only gives the SMTP test event the class name TestSmtpConnection.
/// </summary>
public class TestSmtpConnection : TestSmtpRpcEvent;

[Collection(nameof(ServiceFixture))]
public class EmailTests(ServiceFixture fixture)
{
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so each test gets its own address to
    /// find its mail by.
    /// </summary>
    public static string NewRecipient() => $"{Guid.NewGuid():N}@example.test";

    [Fact]
    public async Task SmtpTestRpcSendsTheTestMailAndAnswersFailedForAClosedPort()
    {
        var recipient = NewRecipient();
        // Both RPCs start before either is awaited, so they run at the same time and share one
        // recipient.
        var working = fixture.EventBus.PublishRpc<TestSmtpConnection, RpcResponse>(new() { SmtpConfig = ServiceFixture.Smtp(2525), Recipient = recipient });
        var closed = fixture.EventBus.PublishRpc<TestSmtpConnection, RpcResponse>(new() { SmtpConfig = ServiceFixture.Smtp(1), Recipient = recipient });

        Assert.True((await working).Success);
        Assert.False((await closed).Success);
        // Mail returns the first file whose To equals the recipient; since the test expects the
        // port 1 settings to fail, the subject read here comes from the working send.
        Assert.Equal("SMTP settings test", (await ServiceFixture.Mail(recipient)).Subject);
    }

    [Fact]
    public async Task ResetPasswordEventsSendTheirMailsWithTheMergeFieldsFilled()
    {
        string reset = NewRecipient(), completed = NewRecipient();
        // The To header picks the mailbox, and the other headers carry the merge field values that
        // the assertions below look for in the HTML body.
        await fixture.Publish(Events.GetOptions(Events.RequestResetPassword), new ResetPasswordEvent
            { MimeHeaders = { [MimeHeaders.To] = reset, ["UserName"] = "Ada", ["ResetPasswordLink"] = "http://localhost/reset/42" } });
        await fixture.Publish(Events.GetOptions(Events.ResetPasswordCompleted), new ResetPasswordCompletedEvent
            { MimeHeaders = { [MimeHeaders.To] = completed, ["UserName"] = "Grace" } });

        var resetMail = await ServiceFixture.Mail(reset);
        Assert.Equal("Reset your password", resetMail.Subject);
        Assert.Contains("Hello Ada,", resetMail.HtmlBody);
        Assert.Contains("href=\"http://localhost/reset/42\"", resetMail.HtmlBody);
        Assert.Contains("Hello Grace,", (await ServiceFixture.Mail(completed)).HtmlBody);
    }
}
