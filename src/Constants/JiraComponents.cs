/*
 * Node-type strings for building structured document content: tables with rows, headers and cells,
 * plus headings, paragraphs, text and links.
 */
namespace Jalridex.Mddso.Notifications.Constants;

public static class JiraComponents
{
    public const string TableRow = "tableRow";
    public const string TableHeader = "tableHeader";
    public const string Paragraph = "paragraph";
    public const string Text = "text";
    public const string TableCell = "tableCell";
    public const string Heading = "heading";
    public const string Table = "table";
    public const string Link = "link";
}
