// Stand-in for PaperCut's server-command.exe, which can't be had here: batch-import-users reads
// the TSV (user name in the first column, card number in the last) and records each user and
// card number in imported-users.tsv beside itself. A failed import exits with 1.
using System;
using System.IO;

namespace Stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3 || args[0] != "batch-import-users")
            {
                Console.Error.WriteLine("usage: server-command batch-import-users <file> <update-existing>");
                return 2;
            }
            // Started by the path the importer builds with backslashes, which Mono keeps in Location.
            string self = typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar);
            string record = Path.Combine(Path.GetDirectoryName(self), "imported-users.tsv");
            try
            {
                foreach (string line in File.ReadAllLines(args[1]))
                {
                    string[] columns = line.Split('\t');
                    File.AppendAllText(record, columns[0] + "\t" + columns[columns.Length - 1] + Environment.NewLine);
                    Console.WriteLine("Imported user {0} with card number {1}", columns[0], columns[columns.Length - 1]);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Import failed: " + ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
