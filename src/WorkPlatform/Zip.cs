/*
 * Creates and extracts zip archives with SharpZipLib. DoZip either collects every file under a
 * folder recursively or takes a given list of files. It strips a leading root path from each
 * file's full name to form the entry name, writes each file whole into the archive, and can pause
 * between files. UnZip streams each entry back under a target folder, creating folders as needed
 * and skipping any entry whose path would resolve outside that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;

namespace WorkPlatform
{
    public class Zip
    {

        /// <summary>
        /// Depth-first: a folder's own files are listed before those of its subfolders.
        /// </summary>
        private static void GetZipFileList(DirectoryInfo dir, List<string> outList)
        {
            FileInfo[] fil = dir.GetFiles();
            for (int i = 0; i < fil.Length; i++)
            {
                outList.Add(fil[i].FullName);
            }

            DirectoryInfo[] dil = dir.GetDirectories();
            foreach (DirectoryInfo d in dil)
            {
                GetZipFileList(d, outList);
            }
        }

        public static void DoZip(string SourceDir, string ZipFileName, int CompressionLevel, int SleepTimer)
        {
            List<string> sFileList = new List<string>();

            DirectoryInfo sDir = new DirectoryInfo(SourceDir);
            GetZipFileList(sDir, sFileList);

            // The extra 1 drops the separator after the root, e.g. root C:\data and file
            // C:\data\a\b.txt give the entry name a\b.txt.
            int rootDirLen = sDir.FullName.Length + 1;

            ZipOutputStream zipOut = new ZipOutputStream(File.Create(ZipFileName));
            try
            {
                zipOut.SetLevel(CompressionLevel);

                foreach (string sfile in sFileList)
                {
                    FileInfo file = new FileInfo(sfile);
                    FileStream fs = null;
                    // Files that cannot be opened are skipped, so one unreadable file does not
                    // stop the archive.
                    try
                    {
                        fs = file.OpenRead();
                    }
                    catch
                    {
                        continue;
                    }
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);

                    string fileName = file.FullName.Substring(rootDirLen);
                    ZipEntry entry = new ZipEntry(fileName);
                    // The entry date is the earlier of the file's creation and last-write times.
                    entry.DateTime = file.CreationTime > file.LastWriteTime ? file.LastWriteTime : file.CreationTime;
                    zipOut.PutNextEntry(entry);

                    zipOut.Write(bytes, 0, bytes.Length);
                    fs.Close();

                    // Pauses after each file, but only for values above 10 milliseconds.
                    if (SleepTimer > 10)
                    {
                        Thread.Sleep(SleepTimer);
                    }
                }
            }
            finally
            {
                // Finish and Close run even when an entry fails, completing and releasing the
                // output file.
                zipOut.Finish();
                zipOut.Close();
            }
        }

        /// <summary>
        /// The caller supplies rootDirLen, the number of leading characters cut from each full
        /// path; unlike the folder form, a file that cannot be opened aborts the whole archive with
        /// an exception naming the path.
        /// </summary>
        public static void DoZip(string[] Sources,int rootDirLen, string ZipFileName, int CompressionLevel, int SleepTimer)
        {
            ZipOutputStream zipOut = new ZipOutputStream(File.Create(ZipFileName));
            try
            {
                zipOut.SetLevel(CompressionLevel);

                foreach (string s in Sources)
                {
                    FileInfo file = new FileInfo(s);
                    FileStream fs = null;
                    try
                    {
                        fs = file.OpenRead();
                    }
                    catch{
                        throw new Exception(s + " 不存在。");
                    }
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);
                    string fileName = file.FullName.Substring(rootDirLen);
                    ZipEntry entry = new ZipEntry(fileName);
                    entry.DateTime = file.CreationTime > file.LastWriteTime ? file.LastWriteTime : file.CreationTime;
                    zipOut.PutNextEntry(entry);

                    zipOut.Write(bytes, 0, bytes.Length);
                    fs.Close();

                    if (SleepTimer > 10)
                    {
                        Thread.Sleep(SleepTimer);
                    }
                }
            }
            finally
            {
                zipOut.Finish();
                zipOut.Close();
            }
        }

        public static void UnZip(string ZipFileName, string dPath)
        {
            ZipInputStream s = new ZipInputStream(File.OpenRead(ZipFileName));
            // Normalises the target to end in one backslash, e.g. C:\out becomes C:\out\; that
            // trailing separator keeps a sibling such as C:\outx from passing the IsUnderRoot
            // prefix test.
            string RootDir = Path.GetDirectoryName(dPath + "\\") + "\\";
            if (!Directory.Exists(RootDir))
                Directory.CreateDirectory(RootDir);

            string d = RootDir;     //文件路径
            string rootFull = Path.GetFullPath(RootDir);
            byte[] bytes = new byte[2048];
            int cnt = 2048;
            ZipEntry theEntry = null;
            FileStream outStr = null;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                // Any entry that resolves outside the target folder, e.g. one named ..\x.txt, is
                // skipped; entries with an empty name pass this check but write nothing.
                if (theEntry.Name != String.Empty && !IsUnderRoot(rootFull, d + theEntry.Name))
                {
                    continue;
                }
                if (theEntry.IsDirectory)
                {
                    if (!Directory.Exists(d + theEntry.Name))
                        Directory.CreateDirectory(d + theEntry.Name);
                }
                else if (theEntry.Name != String.Empty)
                {
                    string dDir = Path.GetDirectoryName(d + theEntry.Name);
                    if (!Directory.Exists(dDir))
                        Directory.CreateDirectory(dDir);
                    outStr = File.Create(d + theEntry.Name);
                    // Copies the entry in 2048-byte chunks until the stream reports no more data
                    // for it.
                    while (true)
                    {
                        cnt = s.Read(bytes, 0, bytes.Length);
                        if (cnt <= 0)
                        {
                            break;
                        }
                        outStr.Write(bytes, 0, cnt);
                    }
                    outStr.Close();
                }
            }
            s.Close();
        }

        private static bool IsUnderRoot(string rootFull, string path)
        {
            string full = Path.GetFullPath(path);
            // Case-insensitive prefix test on fully resolved paths, matching Windows path rules.
            return full.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
