namespace Jalridex.Mddso.Notifications.EventBus.Claims;

/// <summary>
/// Claims that travel among a message's mime headers.
/// </summary>
public static class ClaimNames
{
    public const string TenantId = "tenant_id";
}
