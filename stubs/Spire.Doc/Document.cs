// Stands in for Spire.Doc, a paid library that no registry here serves. It reads the text of a
// .docx with DocumentFormat.OpenXml, of a .doc with Debian's catdoc, and of any other file as
// text, and saves that text in the encoding given.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    public class Document
    {
        private string text = "";

        public void LoadFromFile(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (extension == ".docx")
            {
                using (WordprocessingDocument word = WordprocessingDocument.Open(fileName, false))
                {
                    var paragraphs = word.MainDocumentPart.Document.Body.Descendants<Paragraph>();
                    text = string.Join(Environment.NewLine, paragraphs.Select(p => p.InnerText));
                }
            }
            else if (extension == ".doc")
            {
                var start = new ProcessStartInfo("catdoc", new[] { "-w", "-d", "utf-8", fileName }) { RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
                using (Process catdoc = Process.Start(start))
                {
                    string output = catdoc.StandardOutput.ReadToEnd();
                    catdoc.WaitForExit();
                    if (catdoc.ExitCode != 0)
                    {
                        throw new IOException("catdoc could not read " + fileName);
                    }
                    text = output;
                }
            }
            else
            {
                text = File.ReadAllText(fileName);
            }
        }

        public void SaveToTxt(string fileName, Encoding encoding)
        {
            File.WriteAllText(fileName, text, encoding);
        }
    }
}
