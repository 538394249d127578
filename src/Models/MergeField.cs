/*
 * Pairs a name with a value: a {{Name}} placeholder and its text, or an image content id and file
 * path.
 */
namespace Jalridex.Mddso.Notifications.Models;

public record MergeField(string Name, string Value);
