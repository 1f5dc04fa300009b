/*
 * Round-trip tests for the file helpers. Zip packs a folder that has a subfolder and unpacks it
 * elsewhere, and ZenviLor.Json saves, overwrites, loads, deletes and copies.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class FilesTests : EngineTest
{
    [Fact]
    public void ZipPacksAndUnpacksAFolder()
    {
        string src = Path.Combine(Temp, "src");
        Directory.CreateDirectory(Path.Combine(src, "sub"));
        File.WriteAllText(Path.Combine(src, "a.txt"), "alpha");
        File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "beta");
        string zip = Path.Combine(Temp, "1.zip");

        Zip.PackFiles(zip, src);
        // The target folder is passed with a trailing slash.
        var names = Zip.UnpackFiles(zip, Path.Combine(Temp, "out") + "/");

        // The returned names are bare file names in order, without the sub folder, yet the
        // unpacked tree on disk keeps that folder.
        Assert.Equal(new object[] { "a.txt", "b.txt" }, names.ToArray());
        Assert.Equal("beta", File.ReadAllText(Path.Combine(Temp, "out", "sub", "b.txt")));
    }

    [Fact]
    public void JsonSavesLoadsDeletesAndCopies()
    {
        string path = Path.Combine(Temp, "save.json");
        ZenviLor.Json.SaveFile(path, "{\"a\":1}");
        // Saving a shorter text replaces the whole file.
        ZenviLor.Json.SaveFile(path, "{}");
        Assert.Equal("{}", ZenviLor.Json.LoadFile(path));
        ZenviLor.Json.DeleteFile(path);
        // Loading a deleted file gives null.
        Assert.Null(ZenviLor.Json.LoadFile(path));

        var list = new List<string> { "x", "y" };
        var copy = ZenviLor.Json.Copy(list);
        // Copy returns a new list with the same items.
        Assert.NotSame(list, copy);
        Assert.Equal(list, copy);
    }
}
