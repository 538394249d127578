/*
 * Pairs an attachment file name with a stream of its content.
 */
namespace Jalridex.Mddso.Notifications.Models;

public record AttachmentFile(string FileName, Stream Content);
