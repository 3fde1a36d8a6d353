/*
 * Each test gets a fresh temporary folder, builds a small "docs" tree in it through CompressDocs,
 * and drives Archive on the result. The tests check the entry listing, extraction into a folder
 * named by Unique, the password check, and the rule that progress ends at 100. Progress is
 * collected synchronously so its last value can be checked as soon as the call returns.
 */
using Xunit;

namespace ZipRush.Tests;

/// <summary>Drives Archive as App.Cli does for the shell menu's "c", "x" and "cd" commands.</summary>
public sealed class ArchiveTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own folder, and Dispose
    /// removes it with everything inside.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("ziprush").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>Collects reports on the calling thread, unlike Progress, which posts them.</summary>
    private sealed class Reports : List<double>, IProgress<double>
    {
        public void Report(double value) => Add(value);
    }

    /// <summary>"docs" holding sub/a.txt and an empty folder, zipped as the "c" command does.</summary>
    private string CompressDocs(string? password, Reports? reports = null)
    {
        var docs = Path.Combine(_root, "docs");
        Directory.CreateDirectory(Path.Combine(docs, "empty"));
        Directory.CreateDirectory(Path.Combine(docs, "sub"));
        File.WriteAllBytes(Path.Combine(docs, "sub", "a.txt"), [1, 2, 3, 4, 5]);
        // _root starts empty, so this returns "docs.zip", as the first test asserts.
        var target = Archive.Unique(docs, ".zip");
        Archive.Compress([docs], target, 5, password, progress: reports);
        return target;
    }

    [Fact]
    public void CompressWritesEveryFolderAndFile()
    {
        var reports = new Reports();
        var zip = CompressDocs(null, reports);

        Assert.Equal(Path.Combine(_root, "docs.zip"), zip);
        Assert.True(Archive.IsArchive(zip));
        Assert.False(Archive.NeedsPassword(zip));
        var entries = Archive.List(zip).OrderBy(e => e.Name).ToList();
        // Sorted ordinally, "docs" comes before "docs/empty", and the only file comes last at
        // index 3. List has already trimmed the folders' trailing '/'.
        Assert.Equal(["docs", "docs/empty", "docs/sub", "docs/sub/a.txt"], entries.Select(e => e.Name));
        Assert.Equal([true, true, true, false], entries.Select(e => e.IsDir));
        Assert.Equal(5, entries[3].Size);
        Assert.Equal(100, reports.Last());
    }

    [Fact]
    public void ExtractIntoUniqueFolderRestoresFiles()
    {
        var zip = CompressDocs(null);
        var written = File.GetLastWriteTime(Path.Combine(_root, "docs", "sub", "a.txt"));
        var dst = Archive.Unique(Path.Combine(_root, Archive.StemOf(zip)), "");
        // The "docs" source folder already exists, so Unique skips to "docs (2)".
        Assert.Equal(Path.Combine(_root, "docs (2)"), dst);

        var reports = new Reports();
        Archive.Extract(zip, dst, progress: reports);

        var file = Path.Combine(dst, "docs", "sub", "a.txt");
        Assert.Equal([1, 2, 3, 4, 5], File.ReadAllBytes(file));
        Assert.True(Directory.Exists(Path.Combine(dst, "docs", "empty")));
        // The tolerance allows for the coarser timestamp a zip entry stores.
        Assert.InRange((File.GetLastWriteTime(file) - written).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));
        Assert.Equal(100, reports.Last());
        // Both "docs" and the extracted "docs (2)" now exist, so the next free name is "docs (3)".
        Assert.Equal(Path.Combine(_root, "docs (3)"), Archive.Unique(Path.Combine(_root, "docs"), ""));
    }

    [Fact]
    public void PasswordIsNeededAndChecked()
    {
        var zip = CompressDocs("비밀");
        var dst = Path.Combine(_root, "out");

        Assert.True(Archive.NeedsPassword(zip));
        Assert.ThrowsAny<Exception>(() => Archive.Extract(zip, dst, pwd: "wrong"));
        Assert.ThrowsAny<Exception>(() => Archive.Extract(zip, dst));
        // Extract opens each entry before creating its file, so both failed attempts leave no
        // a.txt behind.
        Assert.False(File.Exists(Path.Combine(dst, "docs", "sub", "a.txt")));

        Archive.Extract(zip, dst, pwd: "비밀");
        Assert.Equal([1, 2, 3, 4, 5], File.ReadAllBytes(Path.Combine(dst, "docs", "sub", "a.txt")));
    }

    [Fact]
    public void OnlyZipFilesAreArchives()
    {
        var text = Path.Combine(_root, "note.txt");
        File.WriteAllText(text, "not a zip");

        Assert.False(Archive.IsArchive(text));
        Assert.False(Archive.IsArchive(Path.Combine(_root, "missing.zip")));
        // A folder fails the File.Exists check, so it is not taken for an archive.
        Assert.False(Archive.IsArchive(_root));
    }
}
