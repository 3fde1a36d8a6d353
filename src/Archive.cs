using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace ZipRush;

/// <summary>
/// Zip reading and writing for the shell commands and the archive window. Progress is reported
/// as 0–100 by bytes.
/// </summary>
public static class Archive
{
    /// <summary>True for an existing file that opens as a zip.</summary>
    public static bool IsArchive(string path)
    {
        if (!File.Exists(path)) return false;
        try
        {
            using var zip = new ZipFile(path);
            return true;
        }
        catch (Exception e) when (e is ZipException or IOException)
        {
            return false;
        }
    }

    /// <summary>
    /// The entries in archive order. Folder names lose their trailing '/', since Node.Build takes
    /// the text after the last '/' as a folder's name.
    /// </summary>
    public static List<Entry> List(string archive)
    {
        using var zip = new ZipFile(archive);
        return zip.Cast<ZipEntry>()
            .Select(e => new Entry(e.Name.TrimEnd('/'), e.IsDirectory, e.Size, e.CompressedSize, e.DateTime))
            .ToList();
    }

    public static bool NeedsPassword(string archive)
    {
        using var zip = new ZipFile(archive);
        return zip.Cast<ZipEntry>().Any(e => e.IsCrypted);
    }

    public static string StemOf(string archive) => Path.GetFileNameWithoutExtension(archive);

    /// <summary>
    /// <paramref name="stem"/> + <paramref name="ext"/>, or the first of "stem (2)ext",
    /// "stem (3)ext", … that no file or folder has taken.
    /// </summary>
    public static string Unique(string stem, string ext)
    {
        var path = stem + ext;
        for (var i = 2; File.Exists(path) || Directory.Exists(path); i++)
            path = $"{stem} ({i}){ext}";
        return path;
    }

    /// <summary>
    /// Writes every entry below <paramref name="dst"/>, overwriting files already there; files keep
    /// their stored time.
    /// </summary>
    public static void Extract(string archive, string dst, string? pwd = null, IProgress<double>? progress = null)
    {
        using var zip = new ZipFile(archive) { Password = pwd };
        var entries = zip.Cast<ZipEntry>().ToList();
        var meter = new Meter(entries.Where(e => e.IsFile).Sum(e => e.Size), progress);
        Directory.CreateDirectory(dst);
        foreach (var e in entries)
        {
            var target = Path.Combine(dst, e.Name.TrimEnd('/').Replace('/', Path.DirectorySeparatorChar));
            if (e.IsDirectory)
            {
                Directory.CreateDirectory(target);
                continue;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            // The entry is opened before the file is created, so a missing or wrong password throws
            // (SharpZipLib's message names it) before anything is written.
            using (var input = zip.GetInputStream(e))
            using (var output = File.Create(target))
                meter.Copy(input, output);
            File.SetLastWriteTime(target, e.DateTime);
        }
        progress?.Report(100);
    }

    /// <summary>
    /// Writes the zip <paramref name="target"/>: a file under its own name, a folder with all below
    /// it under names relative to the folder's parent, each folder as a directory entry. A password
    /// encrypts each file entry with AES-256.
    /// </summary>
    public static void Compress(IEnumerable<string> paths, string target, int level, string? password, IProgress<double>? progress = null)
    {
        var items = new List<(string Name, FileSystemInfo Info)>();
        foreach (var path in paths)
        {
            var parent = Path.GetDirectoryName(Path.GetFullPath(path))!;
            var folder = new DirectoryInfo(path);
            IEnumerable<FileSystemInfo> infos = folder.Exists
                ? folder.EnumerateFileSystemInfos("*", SearchOption.AllDirectories).Prepend(folder)
                : [new FileInfo(path)];
            items.AddRange(infos.Select(i => (Path.GetRelativePath(parent, i.FullName).Replace(Path.DirectorySeparatorChar, '/'), i)));
        }

        var meter = new Meter(items.Sum(i => i.Info is FileInfo f ? f.Length : 0), progress);
        using (var zip = new ZipOutputStream(File.Create(target)))
        {
            zip.SetLevel(level);
            foreach (var (name, info) in items)
            {
                if (info is FileInfo file)
                {
                    zip.Password = password;
                    zip.PutNextEntry(new ZipEntry(name) { DateTime = file.LastWriteTime, Size = file.Length, AESKeySize = password is null ? 0 : 256 });
                    using var input = file.OpenRead();
                    meter.Copy(input, zip);
                }
                else
                {
                    // A folder entry has no data to protect, so it is not encrypted.
                    zip.Password = null;
                    zip.PutNextEntry(new ZipEntry(name + "/") { DateTime = info.LastWriteTime });
                }
            }
        }
        progress?.Report(100);
    }

    /// <summary>Copies streams while reporting the share of <c>total</c> bytes done so far.</summary>
    private sealed class Meter(long total, IProgress<double>? progress)
    {
        private readonly byte[] _buffer = new byte[81920];
        private long _done;

        public void Copy(Stream input, Stream output)
        {
            int n;
            while ((n = input.Read(_buffer, 0, _buffer.Length)) > 0)
            {
                output.Write(_buffer, 0, n);
                _done += n;
                if (total > 0) progress?.Report(100.0 * _done / total);
            }
        }
    }
}
