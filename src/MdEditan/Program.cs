/*
 * Command-line entry point: it reads a JSON array of DocNode blocks using web defaults (camelCase,
 * case-insensitive names), writes the .docx and prints the output's full path.
 */
using System.Text.Json;
using MdEditan.Export;

namespace MdEditan
{
    /// <summary>
    /// DocNode の JSON 文書を読み、.docx に書き出す。
    /// </summary>
    internal static class Program
    {
        public static int Main(string[] args)
        {
            // Any other argument count prints the usage line and returns 1 without touching a
            // file.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: MdEditan <document.json> <output.docx>");
                return 1;
            }

            var jsonPath = Path.GetFullPath(args[0]);
            // A JSON literal null deserializes to null, which becomes an empty block list.
            var nodes = JsonSerializer.Deserialize<List<DocNode>>(
                File.ReadAllText(jsonPath), new JsonSerializerOptions(JsonSerializerDefaults.Web)) ?? new();
            var outputPath = Path.GetFullPath(args[1]);
            // 画像の相対パスは JSON ファイルのフォルダから解決する
            DocxExporter.Write(outputPath, nodes, Path.GetDirectoryName(jsonPath)!);
            Console.WriteLine(outputPath);
            return 0;
        }
    }
}
