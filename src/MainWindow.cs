using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace ZipRush;

/// <summary>
/// The archive window: the folder tree of the open zip on the left, the selected folder's rows on
/// the right.
/// </summary>
public partial class MainWindow : Window
{
    private string? _archive;

    /// <summary>A null path opens the window empty.</summary>
    public MainWindow(string? path)
    {
        InitializeComponent();
        if (path is not null) Load(path);
    }

    /// <summary>
    /// Shows the archive with its root selected. A file that cannot be read is reported and
    /// changes nothing.
    /// </summary>
    private void Load(string path)
    {
        Node root;
        try { root = Node.Build(Path.GetFileName(path), Archive.List(path)); }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "ZipRush", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        _archive = path;
        Title = Path.GetFileName(path) + " - ZipRush";
        Tree.ItemsSource = new[] { root };
        // The two-way binding selects the root's item, which fills the list through OnSelect.
        root.IsSelected = true;
    }

    private void OnSelect(object sender, RoutedPropertyChangedEventArgs<object> e)
        => Files.ItemsSource = (e.NewValue as Node)?.Rows;

    /// <summary>A folder row opens that folder in the tree.</summary>
    private void OnOpenRow(object sender, MouseButtonEventArgs e)
    {
        if (((ListViewItem)sender).Content is not Row { Node: { } node }) return;
        // The row's folder is a child of the selected node; expanding it makes the child's item,
        // which then takes the selection through its binding.
        ((Node)Tree.SelectedItem).IsExpanded = true;
        node.IsSelected = true;
    }

    private void OnOpen(object sender, RoutedEventArgs e)
    {
        var dlg = new OpenFileDialog { Filter = "ZIP 파일 (*.zip)|*.zip" };
        if (dlg.ShowDialog(this) == true) Load(dlg.FileName);
    }

    /// <summary>Extracts the whole archive into a new folder beside it, as the "x" command does.</summary>
    private async void OnExtract(object sender, RoutedEventArgs e)
    {
        if (_archive is not { } path) return;
        string? pwd = null;
        if (Archive.NeedsPassword(path))
            if ((pwd = PasswordDialog.Ask(this, "암호가 걸린 압축 파일입니다. 암호를 입력하세요.")) is null) return;
        var dst = Archive.Unique(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path))!, Archive.StemOf(path)), "");
        await new ProgressWindow().Run("압축 푸는 중", Path.GetFileName(path),
            p => Archive.Extract(path, dst, pwd: pwd, progress: p));
    }
}
