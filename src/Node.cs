using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace ZipRush;

/// <summary>
/// One node of the left-hand folder tree. <see cref="Rows"/> is this folder's own contents and
/// <see cref="Children"/> its sub-folders.
/// </summary>
public sealed class Node : INotifyPropertyChanged
{
    /// <summary>
    /// Creates a frozen brush that can be shared by all nodes.
    /// </summary>
    internal static Brush Frozen(byte r, byte g, byte b)
    {
        var brush = new SolidColorBrush(Color.FromRgb(r, g, b));
        brush.Freeze();
        return brush;
    }

    /// <summary>
    /// Frozen brushes can be shared across nodes and threads; the root folder uses blue and all
    /// others use yellow.
    /// </summary>
    private static readonly Brush Yellow = Frozen(0xFF, 0xC8, 0x3D), Blue = Frozen(0x0A, 0x6F, 0xD8);

    public ObservableCollection<Node> Children { get; } = [];

    public List<Row> Rows { get; } = [];

    public Node(string name, string path)
    {
        Name = name;
        Path = path;
    }

    public string Name { get; }

    /// <summary>The folder's full path inside the archive, "" for the archive root.</summary>
    public string Path { get; }

    public string Glyph => "\uE8B7"; // Segoe MDL2 folder glyph

    public Brush GlyphBrush => Path.Length == 0 ? Blue : Yellow;

    private bool _expanded;
    public bool IsExpanded { get => _expanded; set { _expanded = value; Raise(nameof(IsExpanded)); } }

    private bool _selected;
    public bool IsSelected { get => _selected; set { _selected = value; Raise(nameof(IsSelected)); } }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void Raise(string n) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(n));

    /// <summary>
    /// Builds the folder tree and each folder's row list from the flat entry list.
    /// Directory entries carry the real folder timestamps; folders that only appear as a file's
    /// path component get no date rather than an invented one.
    /// </summary>
    public static Node Build(string archiveName, IEnumerable<Entry> entries)
    {
        // The root starts expanded so the top level shows on load.
        var root = new Node(archiveName, "") { IsExpanded = true };
        var dirs = new Dictionary<string, Node> { [""] = root };

        // Returns the existing node for a path, or creates it after its parent, recursing up to
        // the root "". Each folder is therefore added once to its parent's Children and Rows,
        // whatever order entries arrive in.
        Node Dir(string path)
        {
            if (dirs.TryGetValue(path, out var n)) return n;
            var slash = path.LastIndexOf('/');
            // For "a/b/c" the parent is "a/b", and for "a" it is the root "".
            var parent = Dir(slash < 0 ? "" : path[..slash]);
            n = new Node(path[(slash + 1)..], path);
            dirs[path] = n;
            parent.Children.Add(n);
            parent.Rows.Add(Row.ForDir(n, null));
            return n;
        }

        foreach (var e in entries)
        {
            if (e.IsDir)
            {
                var n = Dir(e.Name);
                // Recomputes the parent path from the node's own path and finds this folder's row
                // there, so a later directory entry can stamp a date on a row created earlier from
                // a file path. Row.ForDir added exactly one such row when the node was created.
                dirs[n.Path.Contains('/') ? n.Path[..n.Path.LastIndexOf('/')] : ""].Rows
                    .First(r => r.Node == n).Modified = Row.Date(e.Modified);
            }
            else
            {
                var slash = e.Name.LastIndexOf('/');
                // A file without a slash belongs to the root; "docs/x.txt" goes into "docs", which
                // is created if needed.
                Dir(slash < 0 ? "" : e.Name[..slash]).Rows.Add(Row.ForFile(e));
            }
        }
        return root;
    }
}
