/*
 * Prepares a folder of documents as UTF-8 text. Convert checks the source folder, creates the
 * output folder if needed, then walks the source folder's top-level files. It unpacks .rar and
 * .zip archives into the source folder itself via Compress and copies every other file to the
 * output folder. ToUTF8Text then scans the source folder again, which picks up documents just
 * unpacked at its top level, and writes each .doc, .docx or .txt as a UTF-8 .txt file in the
 * output folder. An empty result string means success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Spire.Doc;
using SharpCompress.Readers;
using SharpCompress.Common;

namespace Convert2txt
{
    public class Convert2txt
    {
        /// <summary>
        /// Stops at the first failing archive or copy and leaves earlier files already processed;
        /// exceptions from the conversion step are not caught here and reach the caller.
        /// </summary>
        public string Convert(string src, string toDir)
        {
            if (!Directory.Exists(src))
            {
                return "file folder not found";
            }
            if (!Directory.Exists(toDir))
            {
                try
                {
                    Directory.CreateDirectory(toDir);
                }
                catch (Exception)
                {
                    return "create directory error";
                }
            }
            string[] imageStuffExtensions = { ".rar", ".zip" };
            IEnumerable<string> files = Directory.EnumerateFiles(src);
            foreach (var file in files)
            {
                FileInfo tmp_file = new FileInfo(file);
                // Extension includes the leading dot and case is ignored, so "Data.ZIP" counts as
                // an archive.
                if (imageStuffExtensions.Contains(tmp_file.Extension, StringComparer.OrdinalIgnoreCase))
                {
                    try
                    {
                        Compress(file, src);
                    }
                    catch (Exception)
                    {
                        return "compress file error";
                    }

                }
                else
                {
                    try
                    {
                        File.Copy(file, Path.Combine(toDir, Path.GetFileName(file)), true);
                    }
                    catch (Exception)
                    {
                        return "copy file error";
                    }
                }
            }

            ToUTF8Text(src, toDir);
             return "";
        }
 
        /// <summary>
        /// One Document instance is reused for every file, and each LoadFromFile replaces its
        /// content. A copied .txt is overwritten here, because its output also lands at name.txt in
        /// dirPath.
        /// </summary>
        private void ToUTF8Text(string srcDir, string dirPath)
        {
            string[] officeExtensions = { ".doc", ".docx", ".txt" };
            IEnumerable<string> files = Directory.EnumerateFiles(srcDir);
            Document doc = new Document();
            foreach (var file in files)
            {
                if (officeExtensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                {
                    doc.LoadFromFile(file);
                    doc.SaveToTxt(Path.Combine(dirPath, Path.GetFileNameWithoutExtension(file)+".txt"), Encoding.UTF8);
                }

            }
        }

        private void Compress(string file,string toDir)
        {
            string baseDir = Path.GetFullPath(toDir);
            // The trailing separator stops the prefix check below from accepting a sibling folder,
            // e.g. base "C:\in" would otherwise match "C:\input\x".
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            using (Stream stream = File.OpenRead(file))
            {
                var reader = ReaderFactory.Open(stream, new ReaderOptions { LeaveStreamOpen = true });
                while (reader.MoveToNextEntry())
                {
                    if (!reader.Entry.IsDirectory)
                    {
                        string target = Path.GetFullPath(Path.Combine(baseDir, reader.Entry.Key));
                        // Entries whose key resolves outside the base folder, such as "..\a.txt",
                        // are skipped.
                        if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        reader.WriteEntryToDirectory(toDir, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                    }
                }
            }


        }



    }
}
