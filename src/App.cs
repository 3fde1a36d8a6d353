/*
 * Picks one of three start paths from the command-line arguments: opening the default-program
 * settings, running a single extract or compress job with only a progress window, or showing the
 * main window. Cli runs the job after any password, overwrite or option prompts, and the process
 * shuts down once the job or the window ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZipRush;

public partial class App : Application
{
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var args = e.Args;
        if (args.Length == 1 && args[0] == "setdefault")              // 「기본 프로그램」 설정을 연다
        {
            Defaults.OpenSettings();
            Shutdown();
            return;
        }
        if (args.Length >= 2 && args[0] is "x" or "xh" or "c" or "cd") // 쉘 메뉴의 백그라운드 작업 ("cd" = 옵션을 고를 대화상자부터)
        {
            // Any error from the job is shown in a message box before exiting. TrimEnd drops a
            // trailing backslash, so a folder given as C:\data\ gives the file name data.
            try { await Cli(args[0], Path.GetFullPath(args[1]).TrimEnd('\\')); }
            catch (Exception ex) { MessageBox.Show(ex.Message, "ZipRush", MessageBoxButton.OK, MessageBoxImage.Error); }
            Shutdown();
            return;
        }
        // One argument that is an archive, or "open" followed by a path, gives the window a file
        // to open; otherwise it gets null.
        var win = new MainWindow(args.Length == 1 && Archive.IsArchive(args[0]) ? args[0]
                               : args.Length == 2 && args[0] == "open" ? args[1] : null);
        win.Closed += (_, _) => Shutdown();
        win.Show();
    }

    // 압축을 풀 때 덮어쓸 파일 수
    static int Overwrites(string archive, string dst)
        => Archive.List(archive).Count(e => !e.IsDir && File.Exists(Path.Combine(dst, e.Name.Replace('/', '\\'))));

    static async Task Cli(string mode, string path)
    {
        var progressWindow = new ProgressWindow();
        if (mode is "x" or "xh")
        {
            string? pwd = null;
            if (Archive.NeedsPassword(path))
                if ((pwd = PasswordDialog.Ask(null, "암호가 걸린 압축 파일입니다. 암호를 입력하세요.")) is null) return;
            var folder = Path.GetDirectoryName(path)!;
            // "x" extracts into a new uniquely named folder made from the archive's stem; "xh"
            // extracts straight into the archive's own folder.
            var dst = mode == "x" ? Archive.Unique(Path.Combine(folder, Archive.StemOf(path)), "") : folder;
            if (mode == "xh")
            {
                // Counts non-directory entries whose path, with / turned into \, already exists
                // under dst.
                var n = Overwrites(path, dst);
                if (n > 0 && MessageBox.Show($"같은 이름의 파일 {n}개가 이미 있습니다. 덮어쓸까요?",
                        "ZipRush", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
            }
            await progressWindow.Run("압축 푸는 중", Path.GetFileName(path),
                p => Archive.Extract(path, dst, pwd: pwd, progress: p));
        }
        else
        {
            // Plain "c" keeps level 5 and no password.
            var level = 5;
            string? password = null;
            string target;
            if (mode == "cd")                                // 대화상자부터, 그 다음 진행창
            {
                var dlg = new CompressDialog(null, new[] { path });
                if (dlg.ShowDialog() != true) return;
                target = dlg.Dest;
                level = dlg.Level;
                password = dlg.Password;
            }
            else
                target = Archive.Unique(path, ".zip");
            await progressWindow.Run("압축 중", Path.GetFileName(target),
                p => Archive.Compress(new[] { path }, target, level, password, progress: p));
        }
    }
}
