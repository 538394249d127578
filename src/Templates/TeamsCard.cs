namespace Jalridex.Mddso.Notifications.Templates;

/// <summary>
/// The message that a Teams incoming webhook takes.
/// </summary>
public record TeamsCard(List<TeamsAttachment> Attachments)
{
    public string Type => "message";
}
