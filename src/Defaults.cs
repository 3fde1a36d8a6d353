using System.Diagnostics;

namespace ZipRush;

/// <summary>Windows' own "Default apps" page is where ZipRush is made the opener of .zip files.</summary>
public static class Defaults
{
    public static void OpenSettings()
        => Process.Start(new ProcessStartInfo("ms-settings:defaultapps") { UseShellExecute = true });
}
