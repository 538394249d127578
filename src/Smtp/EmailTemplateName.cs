namespace Jalridex.Mddso.Notifications.Smtp;

/// <summary>
/// The name of the html template files for each type of email notification
/// </summary>
public static class EmailTemplateName
{
    /// <summary>
    /// For report generated notifications
    /// </summary>
    public const string ReportGenerated = nameof(ReportGenerated);
    /// <summary>
    /// Each value equals its member name through nameof, so renaming a member changes the template
    /// file it names.
    /// </summary>
    public const string ObjectPostProcessed = nameof(ObjectPostProcessed);
    public const string ResetPassword = nameof(ResetPassword);
    public const string ResetPasswordCompleted = nameof(ResetPasswordCompleted); 
    public const string SmtpTest = nameof(SmtpTest); 
}
