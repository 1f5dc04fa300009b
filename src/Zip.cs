/*
 * Wraps SharpZipLib to pack a directory tree into a zip file and to extract a zip into a
 * directory, skipping entries whose names are absolute or climb out with '..'. Exceptions from
 * either operation reach the caller.
 */
using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class Zip
{
    public static void PackFiles(string filename, string directory)
    {
        try
        {
            FastZip fastZip = new FastZip();
            fastZip.CreateEmptyDirectories = true;
            // Recurses into subdirectories with no file filter, and empty directories get entries
            // as well.
            fastZip.CreateZip(filename, directory, true, string.Empty);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static ArrayList UnpackFiles(string file, string dir)
    {
        try
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            using ZipInputStream zipStream = new ZipInputStream(File.OpenRead(file));
          
            ZipEntry theEntry;
            ArrayList arrFile = new ArrayList();
            while ((theEntry = zipStream.GetNextEntry()) != null)
            {
                if (!IsRelativeEntryName(theEntry.Name))
                {
                    continue;
                }
                string directoryName = Path.GetDirectoryName(theEntry.Name);
                string fileName = Path.GetFileName(theEntry.Name);
                // Paths are joined by plain concatenation, so dir must end with a path separator.
                // Otherwise the entries land beside dir with merged names.
                if (directoryName != String.Empty)
                {
                    Directory.CreateDirectory(dir + directoryName);
                }

                if (fileName != String.Empty)
                {
                    using FileStream streamWriter = File.Create(dir + theEntry.Name);
                    int size = 2048;
                    byte[] data = new byte[2048];
                    // Copies the entry in 2048-byte chunks until Read returns 0, which marks the
                    // end of the current entry.
                    while (true)
                    {
                        size = zipStream.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
                        }
                        else
                        {
                            break;
                        }
                    }
                    streamWriter.Close();
                    // Only the bare file name is recorded, not its folder, and directory-only
                    // entries add nothing.
                    arrFile.Add(fileName);
                }
            }
            zipStream.Close();

            return arrFile;
        }
        catch (Exception)
        {
            throw;
        }
    }

    private static bool IsRelativeEntryName(string entryName)
    {
        if (string.IsNullOrEmpty(entryName) || Path.IsPathRooted(entryName))
        {
            return false;
        }
        // Splits on both slash kinds, so 'a/../b' and 'a\..\b' are both rejected while
        // 'data/x.txt' passes.
        foreach (string part in entryName.Split('/', '\\'))
        {
            if (part == "..")
            {
                return false;
            }
        }
        return true;
    }


}
