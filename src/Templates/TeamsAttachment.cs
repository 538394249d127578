namespace Jalridex.Mddso.Notifications.Templates;

/// <summary>
/// An adaptive card; Content is serialized as it is built.
/// </summary>
public record TeamsAttachment(object Content)
{
    public string ContentType => "application/vnd.microsoft.card.adaptive";
}
