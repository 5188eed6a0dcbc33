/*
 * Runs LocTool end to end on temporary files. It writes a binary .loc with BinaryWriter, invokes
 * the tool's entry point on one path and checks the file it produces. Exporting a .loc gives a
 * .txt of key=value lines with line breaks as tags; importing that .txt gives a _new.loc that
 * keeps the original header and trailer.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace LocTool.Tests
{
    public class ProgramTests
    {
        static readonly byte[] Trailer = { 1, 2, 3, 0xFF };

        static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        static void RunMain(string path)
        {
            // The inner string[] is Main's single argument, and the outer object[] is the
            // parameter list for Invoke.
            Assembly.Load("LocTool").EntryPoint.Invoke(null, new object[] { new[] { path } });
        }

        /// <summary>
        /// The layout is a short, three length-prefixed strings, an int32 pair count, alternating
        /// keys and values, then the trailer, so six strings give a count of 3.
        /// </summary>
        static void WriteLoc(string path, params string[] keysAndValues)
        {
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write((short)7);
            writer.Write("en-US");
            writer.Write("English");
            writer.Write("extra");
            writer.Write(keysAndValues.Length / 2);
            foreach (var s in keysAndValues)
            {
                writer.Write(s);
            }
            writer.Write(Trailer);
        }

        [Fact]
        public void ExportWritesOneTaggedLinePerEntry()
        {
            var loc = Path.Combine(TempDir(), "x.LOC");
            // "\r\n" maps to <cf>, while a lone \r or \n maps to <cr> or <lf>.
            WriteLoc(loc, "a", "one\r\ntwo", "b", "c\rd\ne", "ü", "Grüße");

            RunMain(loc);

            Assert.Equal(new[] { "a=one<cf>two", "b=c<cr>d<lf>e", "ü=Grüße" }, File.ReadAllLines(loc + ".txt"));
        }

        [Fact]
        public void ImportRebuildsEntriesFromTextAndKeepsHeaderAndTrailer()
        {
            var dir = TempDir();
            var loc = Path.Combine(dir, "x.loc");
            WriteLoc(loc, "a", "old", "b", "x");
            // The line without '=' is dropped and only the first '=' splits, giving 3 entries.
            File.WriteAllLines(loc + ".txt", new[] { "a=new<lf>line", "no equals sign", "b=1+1=2", "c=<cf>" });

            RunMain(loc + ".txt");

            using var reader = new BinaryReader(File.OpenRead(Path.Combine(dir, "x_new.loc")));
            Assert.Equal(7, reader.ReadInt16());
            Assert.Equal("en-US", reader.ReadString());
            Assert.Equal("English", reader.ReadString());
            Assert.Equal("extra", reader.ReadString());
            Assert.Equal(3, reader.ReadInt32());
            var expected = new[] { "a", "new\nline", "b", "1+1=2", "c", "\r\n" };
            foreach (var s in expected)
            {
                Assert.Equal(s, reader.ReadString());
            }
            // ReadBytes(100) returns only the remaining bytes, so nothing may follow the trailer.
            Assert.Equal(Trailer, reader.ReadBytes(100));
        }
    }
}
