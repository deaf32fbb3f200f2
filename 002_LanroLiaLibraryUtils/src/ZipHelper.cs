/*
 * Zips files from several directories into one archive and extracts archives into a directory.
 * Progress is reported as a fraction from 0 to 1 of the total byte count. Both methods route the
 * copy through StreamWithProgress with a ProgressReporterInternal. The callback adds each reported
 * byte count to a running total and divides it by the total.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime;

namespace LanroLia.Utils
{
    public static class ZipHelper
    {
        public static void CreateFromDirectories(List<string> sourceDirectoryNames, string destinationArchiveFileName, IProgress<double> progress)
        {
            // Kept as a double so that currentBytes / totalBytes is a floating-point division; a
            // division of two longs would stay at 0 until the end.
            var totalBytes = 0.0;
            var allFiles = new List<FileInfo>();
            foreach (var sourceDirectoryName in sourceDirectoryNames)
            {
                var source = new DirectoryInfo(sourceDirectoryName);
                // Includes files in all subdirectories. A missing source directory makes GetFiles
                // throw DirectoryNotFoundException.
                var sourceFilesList = source.GetFiles("*", SearchOption.AllDirectories).ToList();
                allFiles.AddRange(sourceFilesList);

                var totalBytesInSourceDir = sourceFilesList.Sum(f => f.Length);
                totalBytes += totalBytesInSourceDir;
            }



            long currentBytes = 0;
            // Create mode opens the target with FileMode.CreateNew, so an existing file at that
            // path makes this throw.
            using (var zipArchive = ZipFile.Open(destinationArchiveFileName, ZipArchiveMode.Create))
            {
                DriveInfo di = null;
                // The free-space check uses the drive that holds the destination on Windows or
                // when -useStub is passed, and the filesystem root otherwise.
                if (Environment.GetCommandLineArgs().Contains("-useStub") || System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                {
                    var str = new DirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(destinationArchiveFileName)));
                    di = new DriveInfo(str.Root.Name);
                }
                else
                {
                    di = new DriveInfo("/");
                }
                  
                // Compares the uncompressed total with the free space before any entry is written.
                if (allFiles.Sum(f => f.Length) >= di.AvailableFreeSpace)
                    throw new InvalidOperationException("There is not enough free disk space to complete the operation.");
                foreach (var f in allFiles)
                {
                    // The default entry name is just the file name; it is used when no source
                    // directory is a prefix of the file's path.
                    var filePathWithRemovedSourceDir = f.FullName.Replace(@"\", "/").Split('/').Last();
                    for(int i =0; i < sourceDirectoryNames.Count; i++)
                    {
                        var sds = Path.GetFullPath(sourceDirectoryNames[i]).Replace(@"\", "/");
                        // A prefix test on the full path with forward slashes; the first match
                        // wins.
                        if (f.FullName.Replace(@"\", "/").StartsWith(sds, StringComparison.Ordinal))
                        {
                            // Drops the source directory and the slash after it: source C:\data
                            // and file C:\data\a\b.txt give the entry a/b.txt.
                            filePathWithRemovedSourceDir = f.FullName.Replace(@"\", "/").Substring(sds.Length + 1);
                            break;
                        }
                    }
                    

                    ZipArchiveEntry zipFileEntry = zipArchive.CreateEntry(filePathWithRemovedSourceDir);
                    // Copies the file's modification time into the entry.
                    zipFileEntry.LastWriteTime = f.LastWriteTime;
                    using (var inStream = File.OpenRead(f.FullName))
                    using (var outStream = zipFileEntry.Open())
                    using (Stream stream = new StreamWithProgress(inStream, new ProgressReporterInternal<int>(i =>
                    {
                      
                        currentBytes += i;
                        progress?.Report(currentBytes / totalBytes);
                    }), null))
                        stream.CopyTo(outStream);
                }
            }



        }
        public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, IProgress<double> progress)
        {
            // A null or empty destination means the current directory.
            var destinationRoot = Path.GetFullPath(string.IsNullOrEmpty(destinationDirectoryName)
                ? Directory.GetCurrentDirectory()
                : destinationDirectoryName);
            // The trailing separator makes the prefix test below reject sibling folders, such as
            // /out2 when the root is /out.
            if (!Path.EndsInDirectorySeparator(destinationRoot))
                destinationRoot += Path.DirectorySeparatorChar;

            using (var archive = ZipFile.OpenRead(sourceArchiveFileName))
            {
                double totalBytes = archive.Entries.Sum(e => e.Length);
                var currentBytes = 0L;
                foreach (var entry in archive.Entries)
                {
                    // GetFullPath resolves .. segments, so an entry name that climbs above the
                    // root gives a path outside destinationRoot and is refused.
                    var archiveFilePathName = Path.GetFullPath(Path.Combine(destinationRoot, entry.FullName));
                    if (!archiveFilePathName.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Extracting the archive entry would result in a file outside the destination directory.");
                    // Folder entries end in a separator, so only the folder is created for them.
                    Directory.CreateDirectory(Path.GetDirectoryName(archiveFilePathName));
                    // Folder entries have an empty Name and carry no data.
                    if (string.IsNullOrEmpty(entry.Name))
                        continue;
                    using (var inStream = entry.Open())
                    using (var outStream = File.Create(archiveFilePathName))
                    {
                        // The wrapper sits on the output file, so the byte counts reported are
                        // uncompressed, the same unit as the Length sum in totalBytes.
                        Stream stream = new StreamWithProgress(outStream, null, new ProgressReporterInternal<int>(i =>
                        {
                            
                            currentBytes += i;
                            progress?.Report(currentBytes / totalBytes);
                        }));
                        inStream.CopyTo(stream);
                    }
                    // Runs after the streams are closed, because writing to and closing the file
                    // would otherwise replace the timestamp.
                    File.SetLastWriteTime(archiveFilePathName, entry.LastWriteTime.LocalDateTime);
                }
            }
        }
    }

    /// <summary>
    /// Unlike Progress&lt;T&gt;, it calls the handler synchronously on the reporting thread without
    /// posting to a SynchronizationContext. As a result, the running byte totals in ZipHelper are
    /// updated in order without locking.
    /// </summary>
    internal class ProgressReporterInternal<T> : IProgress<T>
    {
        private readonly Action<T> _handler;
        public ProgressReporterInternal(Action<T> handler)
        {
            _handler = handler;
        }

        void IProgress<T>.Report(T value)
        {
            _handler.Invoke(value);
        }
    }
}
