/*
 * Each test runs the converter end to end by invoking its assembly entry point with a source
 * folder and a destination folder. It then checks the one status line printed and the files left
 * behind. Every test instance gets a fresh temporary root, and Src and Dst are paths under it that
 * a test creates only when it needs them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace Convert2txt.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty folder tree.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory().FullName;

        private string Src => Path.Combine(root, "src");

        private string Dst => Path.Combine(root, "dst");

        private static string Run(params string[] args)
        {
            // Console.Out is swapped for a StringWriter so that the status line can be returned
            // and compared.
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The arguments are wrapped in an object array because Invoke takes the parameter
                // list, and Main has a single string[] parameter.
                typeof(Convert2txt).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restoring the writer in finally keeps later tests printing to the real console
                // even when the entry point throws.
                Console.SetOut(console);
            }
            return output.ToString().Trim();
        }

        private string Text(string name)
        {
            // Stripping U+FEFF lets output with or without a UTF-8 byte order mark compare equal.
            return Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(Dst, name))).TrimStart('\uFEFF');
        }

        private static void WriteDocx(string path, params string[] paragraphs)
        {
            using (var word = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                // Each string becomes one paragraph that holds a single run of text.
                word.AddMainDocumentPart().Document = new Document(new Body(paragraphs.Select(p => new Paragraph(new Run(new Text(p))))));
            }
        }

        [Fact]
        public void ArgumentsMissingOrEmptyTouchNoFile()
        {
            Assert.Equal("args error", Run(root));
            Assert.Equal("args error", Run(root, ""));
            // Dst must still be missing afterwards, which shows that invalid arguments are
            // rejected before any folder is created.
            Assert.Equal("args error", Run("", Dst));
            Assert.False(Directory.Exists(Dst));
        }

        [Fact]
        public void FoldersThatCannotBeUsedAreReported()
        {
            Assert.Equal("file folder not found", Run(Src, Dst));
            Directory.CreateDirectory(Src);
            File.WriteAllText(Path.Combine(root, "file"), "");
            // The destination lies under an ordinary file, so the directory cannot be created.
            Assert.Equal("create directory error", Run(Src, Path.Combine(root, "file", "dst")));
        }

        [Fact]
        public void FilesAreCopiedButArchivesAreNot()
        {
            Directory.CreateDirectory(Src);
            byte[] image = { 137, 80, 78, 71, 0, 255 };
            File.WriteAllBytes(Path.Combine(Src, "image.png"), image);
            ZipFile.Open(Path.Combine(Src, "empty.zip"), ZipArchiveMode.Create).Dispose();
            Assert.Equal("OK", Run(Src, Dst));
            Assert.Equal(image, File.ReadAllBytes(Path.Combine(Dst, "image.png")));
            Assert.False(File.Exists(Path.Combine(Dst, "empty.zip")));
        }

        [Fact]
        public void ArchivesUnpackIntoSourceFolderAndSkipEntriesOutsideIt()
        {
            Directory.CreateDirectory(Src);
            using (var zip = ZipFile.Open(Path.Combine(Src, "a.zip"), ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("sub/inner.png").Open()))
                {
                    writer.Write("inner");
                }
                // This entry would resolve to root/x, outside Src, and the check below requires
                // that it is never written.
                zip.CreateEntry("../x").Open().Dispose();
            }
            Assert.Equal("OK", Run(Src, Dst));
            Assert.Equal("inner", File.ReadAllText(Path.Combine(Src, "sub", "inner.png")));
            Assert.False(File.Exists(Path.Combine(root, "x")));
            // The second run fails because this .rar file holds no valid archive data.
            File.WriteAllText(Path.Combine(Src, "b.rar"), "not an archive");
            Assert.Equal("compress file error", Run(Src, Dst));
        }

        [Fact]
        public void DocumentsAndTextBecomeUtf8Text()
        {
            Directory.CreateDirectory(Src);
            // The input is UTF-16, so the expected UTF-8 result shows that the text is re-encoded.
            File.WriteAllText(Path.Combine(Src, "notes.txt"), "héllo 中文", Encoding.Unicode);
            WriteDocx(Path.Combine(Src, "letter.docx"), "first", "second");
            string inner = Path.Combine(root, "inner.docx");
            WriteDocx(inner, "zipped");
            // The upper-case .ZIP and .DOCX extensions show that extensions are matched without
            // regard to case.
            using (var zip = ZipFile.Open(Path.Combine(Src, "a.ZIP"), ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(inner, "inner.DOCX");
            }
            Assert.Equal("OK", Run(Src, Dst));
            Assert.Equal("héllo 中文", Text("notes.txt"));
            // Paragraphs are joined by Environment.NewLine, with no trailing newline.
            Assert.Equal("first" + Environment.NewLine + "second", Text("letter.txt"));
            Assert.Equal("zipped", Text("inner.txt"));
        }
    }
}
