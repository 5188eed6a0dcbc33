/*
 * Converts a binary localization file into editable key=value text lines and back again. Given a
 * .loc path, it reads a header and a counted list of string pairs with BinaryReader and writes one
 * line per pair to the same path with ".txt" appended. Given a .txt path, it reopens the binary
 * named by dropping the last extension and reuses its header fields and any bytes after the pairs.
 * It then writes a new binary holding the text file's pairs. ReplaceBreaklines escapes line breaks
 * on export and restores them on import, so each pair stays on one text line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cities_Skylines_II_Loc_Tool
{
    internal class Program
    {
        /// <summary>
        /// "\r\n" is replaced before lone "\r" and "\n", so a Windows break becomes one &lt;cf&gt;
        /// token and not &lt;cr&gt;&lt;lf&gt;.
        /// </summary>
        static string ReplaceBreaklines(string StringValue, bool Back = false)
        {
            if (!Back)
            {
                StringValue = StringValue.Replace("\r\n", "<cf>");
                StringValue = StringValue.Replace("\r", "<cr>");
                StringValue = StringValue.Replace("\n", "<lf>");
            }
            else
            {
                StringValue = StringValue.Replace("<cf>", "\r\n");
                StringValue = StringValue.Replace("<cr>", "\r");
                StringValue = StringValue.Replace("<lf>", "\n");
            }

            return StringValue;
        }

        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: Cities Skylines II Loc Tool.exe <file.loc> or <file.txt>");
                Console.WriteLine("\nPress any key to exit...");
                Console.ReadKey();
                return;
            }

            if (args[0].EndsWith(".loc", StringComparison.InvariantCultureIgnoreCase))
            {
                List<string> strings = new List<string> { };

                var reader = new BinaryReader(File.OpenRead(args[0]));

                // The header values are kept only so they can be written back unchanged, in the
                // same order and types.
                var unkn = reader.ReadInt16();
                string lang = reader.ReadString();
                string unkn2 = reader.ReadString();
                string unkn3 = reader.ReadString();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string Name1 = reader.ReadString();
                    string Name2 = reader.ReadString();

                    // The line is built as key=value.
                    strings.Insert(strings.Count, $"{ReplaceBreaklines(Name1)}={ReplaceBreaklines(Name2)}");
                }
                reader.Close();

                // The name gains a suffix, so "a.loc" becomes "a.loc.txt". Import strips that last
                // extension to find the binary again.
                File.WriteAllLines(args[0] + ".txt", strings.ToArray());
            }
            else if (args[0].EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
            {
                var reader = new BinaryReader(File.OpenRead(Path.ChangeExtension(args[0], null)));

                var unkn = reader.ReadInt16();
                string lang = reader.ReadString();
                string unkn2 = reader.ReadString();
                string unkn3 = reader.ReadString();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    reader.ReadString();
                    reader.ReadString();
                }
                // The pairs are read only to reach what follows them. Those trailing bytes are
                // copied unchanged after the new pairs.
                byte[] restOfFileData = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));    //Get the rest of the data in the original file
                reader.Close();

                var newStrings = File.ReadAllLines(args[0])                 //Select the strings one by one from the txt file
                    .Where(x => x.Contains('='))   //We make sure that the line actually contains an = with the string
                    .ToArray();

                string edited_file = Path.ChangeExtension(args[0], null);
                edited_file = edited_file.Insert(edited_file.LastIndexOf('.'), "_new");
                var writer = new BinaryWriter(File.Create(edited_file));
                writer.Write(unkn);
                writer.Write(lang);
                writer.Write(unkn2);
                writer.Write(unkn3);
                // The count comes from the filtered lines, not from the original file, so pairs
                // can be added or removed.
                writer.Write(newStrings.Length);

                foreach (var str in newStrings)
                {
                    // Splitting at the first '=' only lets values contain '='.
                    string Name1 = ReplaceBreaklines(str.Split(new[] { '=' }, 2)[0], true);
                    string Name2 = ReplaceBreaklines(str.Split(new[] { '=' }, 2)[1], true);

                    writer.Write(Name1);
                    writer.Write(Name2);
                }

                writer.Write(restOfFileData);
                writer.Close();

            }

        }
    }
}
