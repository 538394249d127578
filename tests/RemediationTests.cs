/*
 * Checks key rotation and the email remediation action: secrets seeded under one key must end up
 * readable only under another, and a started Email action must send the file's report mail and
 * publish a successful completion.
 */
using System.Security.Cryptography;
using Jalridex.Mddso.MdcsCommon.RemediationUtils;
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.EventBus.Constants;
using jalridex.mdss.database.common;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Events.MdssRemediations;
using Mddso.Common.Events.ReEncryption;
using Mddso.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests;

[Collection(nameof(ServiceFixture))]
public class RemediationTests(ServiceFixture fixture)
{
    [Fact]
    public async Task ReEncryptCommandsLeaveSecretsThatOnlyTheNewKeyDecrypts()
    {
        var aes = fixture.Host.Services.GetRequiredService<IManagedAesFactory>();
        // Each key is 32 random bytes in base64, the length that AES-256 needs; the command id
        // marks this test's acknowledgements among any others on the queue.
        string command = Guid.NewGuid().ToString(), oldKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)), newKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        var smtp = await fixture.Seed(new Smtp { Password = aes.Create(oldKey).Encrypt("smtp secret") });
        var sso = await fixture.Seed(new Sso { ClientSecret = aes.Create(oldKey).Encrypt("sso secret") });

        await fixture.Publish(Events.GetOptions(Events.ReEncryptSmtp), new ReEncryptSmtpEvent { OldKey = oldKey, NewKey = newKey, MimeHeaders = { ["Command"] = command } });
        await fixture.Publish(Events.GetOptions(Events.ReEncryptSso), new ReEncryptSsoEvent { OldKey = oldKey, NewKey = newKey, MimeHeaders = { ["Command"] = command } });

        // Each call takes the next acknowledgement carrying this command; the two calls give one
        // per target.
        Func<Task<DataReEncryptionAcknowledgedEvent>> acknowledgement = () => fixture.FromQueue<DataReEncryptionAcknowledgedEvent>(EventBusService.DataReEncryptionAcknowledged,
            ack => ack.MimeHeaders["Command"] == command);
        // Order sorts the targets, because the two acknowledgements may arrive in either order.
        Assert.Equal(["smtp", "sso"], new[] { (await acknowledgement()).Target, (await acknowledgement()).Target }.Order());
        var storedPassword = (await fixture.Query(context => context.Smtps.FindAsync(smtp.Id).AsTask())).Password;
        var storedSecret = (await fixture.Query(context => context.Ssos.FindAsync(sso.Id).AsTask())).ClientSecret;
        Assert.Equal("smtp secret", aes.Create(newKey).Decrypt(storedPassword));
        Assert.Equal("sso secret", aes.Create(newKey).Decrypt(storedSecret));
        // Decrypting the stored value with the old key must throw, which shows the row was
        // rewritten and not only readable under both keys.
        Assert.ThrowsAny<CryptographicException>(() => aes.Create(oldKey).Decrypt(storedPassword));
    }

    [Fact]
    public async Task StartedEmailActionSendsTheObjectEmailAndCompletes()
    {
        var recipient = EmailTests.NewRecipient();
        var file = await fixture.Seed(new FileWithScanResult { Id = Guid.NewGuid().ToString(), Name = "contract.docx" });

        // The start event goes out on the Sftp options; ObjectId names the seeded file and the To
        // header names the mailbox.
        await fixture.Publish(EventBusService.ForProtocol("remediation_action_start", ProtocolType.Sftp, "remediations_notification"),
            new RemediationActionStartEvent { Action = RemediationActionType.Email, ObjectId = file.Id, MimeHeaders = { [MimeHeaders.To] = recipient } });

        // The seeded file belongs to no scan, so the parentheses, which hold the scan name in
        // ObjectPostProcessedSendsTheFileEmail, stay empty.
        Assert.Equal("File scan report: contract.docx ()", (await ServiceFixture.Mail(recipient)).Subject);
        // Completions for other objects are taken off the queue until the one for this file
        // appears.
        var completed = await fixture.FromQueue<RemediationActionCompletedEvent>(EventBusService.RemediationActionCompleted, completed => completed.ObjectId == file.Id);
        Assert.True(completed.Success);
    }
}
