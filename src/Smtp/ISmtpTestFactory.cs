namespace Jalridex.Mddso.Notifications.Smtp;

/// <summary>
/// Each call creates a new tester instance.
/// </summary>
public interface ISmtpTestFactory
{
    /// <summary>
    /// Creates a new instance of the <see cref="ISmtpTest" />
    /// </summary>
    ISmtpTest CreateSmtpTest();
}
