/*
 * Command-line entry point: takes a source folder and an output folder, runs the conversion, and
 * prints an error message or "OK".
 */
using System;
using System.Text;

namespace Convert2txt
{
    class Program
    {

        static void Main(string[] args)
        {
            // Both arguments must be present and non-empty; extra arguments are ignored.
            if (args.Length < 2 || args[0] == "" || args[1]=="")
            {
                Console.Write("args error");
                return;
            }
            Convert2txt conv = new Convert2txt();
            try
            {
                string src = args[0].Trim();
                string toDir = args[1].Trim();
                string result = conv.Convert(src, toDir);
                if (result.Length > 0)
                {
                    Console.Write(result);
                    return;
                }
            }

            catch (Exception e)
            {
                // Catches exceptions that Convert lets through, such as failures while converting
                // documents, and prints only the message.
                Console.WriteLine(e.Message);
                return;
            }
            Console.Write("OK");

        }
        
    }
}
