using System.Windows;

namespace ZipRush;

/// <summary>Options of the "cd" command: the archive to write, the deflate level and a password.</summary>
public partial class CompressDialog : Window
{
    public CompressDialog(Window? owner, string[] paths)
    {
        InitializeComponent();
        // As in PasswordDialog.Ask: without an owner the dialog is centred on the screen and gets a
        // taskbar entry, so it can still be found.
        if (owner is not null) Owner = owner;
        else { WindowStartupLocation = WindowStartupLocation.CenterScreen; ShowInTaskbar = true; }
        // What the plain "c" command would write.
        DestBox.Text = Archive.Unique(paths[0], ".zip");
    }

    public string Dest => DestBox.Text;

    /// <summary>The item index is the level: 0 (store) to 9 (best).</summary>
    public int Level => LevelBox.SelectedIndex;

    /// <summary>Null when the box is left empty, which means no encryption.</summary>
    public string? Password => Box.Password.Length > 0 ? Box.Password : null;

    private void OnOk(object sender, RoutedEventArgs e) => DialogResult = true;
}
