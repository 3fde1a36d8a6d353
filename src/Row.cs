/*
 * Builds the rows of a file list. ForDir wraps a tree Node as a folder row with an optional date.
 * ForFile turns an Entry's slash-separated path into a file row with sizes and a type label. Both
 * format dates in the Korean culture.
 */
using System.IO;
using System.Windows.Media;

namespace ZipRush;

/// <summary>One row in the file list — either a folder (from the tree) or a file (from the zip).</summary>
public sealed class Row
{
    public string Name { get; init; } = "";
    public string FullName { get; init; } = "";
    public string Packed { get; init; } = "";
    public string Size { get; init; } = "";
    public string Type { get; init; } = "";
    public string Modified { get; set; } = "";
    public bool IsDir { get; init; }
    public Node? Node { get; init; }

    public string Glyph => IsDir ? "\uE8B7" : "\uE7C3"; // Folder : Page
    public Brush GlyphBrush => IsDir ? Yellow : Gray;

    private static readonly System.Globalization.CultureInfo Ko = System.Globalization.CultureInfo.GetCultureInfo("ko-KR");
    /// <summary>
    /// The "tt" specifier inserts the Korean culture's AM/PM designator before the 12-hour time.
    /// </summary>
    public static string Date(DateTime d) => d.ToString("yyyy-MM-dd tt h:mm:ss", Ko);

    private static readonly Brush Yellow = Node.Frozen(0xFF, 0xC8, 0x3D);
    private static readonly Brush Gray = Node.Frozen(0x6B, 0x7A, 0x8F);

    public static Row ForDir(Node n, DateTime? d) => new()
    {
        Name = n.Name, FullName = n.Path, IsDir = true, Node = n, Type = "파일 폴더",
        Modified = d is { } t ? Date(t) : "",
    };

    public static Row ForFile(Entry e)
    {
        // Keeps the text after the last '/'. With no slash, LastIndexOf gives -1, so the whole
        // name stays, e.g. "a/b.txt" → "b.txt".
        var name = e.Name[(e.Name.LastIndexOf('/') + 1)..];
        var ext = Path.GetExtension(name);
        // A negative Packed shows as blank. Type drops the extension's dot, e.g. ".zip" → "ZIP
        // 파일", and falls back to "파일" when there is no extension.
        return new()
        {
            Name = name, FullName = e.Name,
            Packed = e.Packed < 0 ? "" : e.Packed.ToString("N0"),
            Size = e.Size.ToString("N0"),
            Type = ext.Length > 1 ? ext[1..].ToUpperInvariant() + " 파일" : "파일",
            Modified = Date(e.Modified),
        };
    }
}
