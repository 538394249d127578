namespace Jalridex.Mddso.Notifications.EventBus.Constants;

/// <summary>
/// Names of the mime headers that a message carries; the email templates read them as merge fields.
/// </summary>
public static class MimeHeaders
{
    public const string To = nameof(To);
    public const string ScanName = nameof(ScanName);
    public const string StorageName = nameof(StorageName);
    public const string VendorType = nameof(VendorType);
    public const string FileName = nameof(FileName);
}
