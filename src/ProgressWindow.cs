using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace ZipRush;

/// <summary>
/// Progress window that runs work on a background thread and shows its
/// 0–100 progress together with the elapsed time.
/// </summary>
public partial class ProgressWindow : Window
{
    public ProgressWindow() => InitializeComponent();

    /// <summary>Runs the work (reporting 0–100) while showing its progress.</summary>
    public async Task Run(string label, string name, Action<IProgress<double>> work)
    {
        Heading.Text = label;
        Sub.Text = name;
        Show();

        var sw = Stopwatch.StartNew();
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        timer.Tick += (_, _) => Elapsed.Text = $"{sw.Elapsed.TotalSeconds:F1}초";
        timer.Start();

        var progress = new Progress<double>(v => { Bar.Value = v; Pct.Text = $"{v:F0}%"; });
        try
        {
            // Work runs off the UI thread; Progress posts its reports back to the captured UI
            // context, so the bar can be updated safely.
            await Task.Run(() => work(progress));
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, "ZipRush", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // The timer stops and the window closes on both success and failure.
        timer.Stop();
        Close();
    }
}
