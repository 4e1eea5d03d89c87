using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace time.track.example
{
    /// <summary>
    /// Reads a help XML file whose root element is named after one of the help classes (for
    /// example &lt;HelpXMLDepartmentsEdit pt="..." en="..." /&gt;) and prints its two texts.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: HelpExample <help xml file>");
                return 2;
            }
            object help = Read(args[0]);
            foreach (string language in new[] { "pt", "en" })
            {
                Console.WriteLine(language + ": " + (help.GetType().GetProperty(language).GetValue(help) ?? "(missing)"));
            }
            return 0;
        }

        /// <summary>Reads the file into the help class that its root element names.</summary>
        public static object Read(string path)
        {
            string root;
            using (var reader = XmlReader.Create(path))
            {
                reader.MoveToContent();
                root = reader.LocalName;
            }
            Type type = typeof(HelpXMLAuxiliarTables).Assembly.GetType("time.track." + root, true);
            using (var stream = File.OpenRead(path))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }
    }
}
