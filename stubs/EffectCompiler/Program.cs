// Stand-in for MonoGame's effect compiler (mgfxc), which needs Windows: compiles an XNA effect with
// Debian's glslangValidator and spirv-cross into the .xnb that MonoGame.Framework.DesktopGL 3.8.3
// loads. Only what the Noise effect uses: one pass a technique, no samplers, no render states.
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
namespace EffectCompiler
{
    static class Program
    {
        static readonly string[] usages = { "POSITION", "COLOR", "TEXCOORD", "NORMAL" };
        static BinaryWriter writer;
        static void Main(string[] args)
        {
            var source = File.ReadAllText(args[0]);
            // glslang can't parse technique blocks: read them, then hand it the source without them.
            var techniquePattern = new Regex(@"technique\s+(\w+)\W+pass\s+(\w+)\W+VertexShader\W+compile\s+\w+\s+(\w+)\W+PixelShader\W+compile\s+\w+\s+(\w+)\W+");
            var techniques = techniquePattern.Matches(source).ToList();
            var hlsl = techniquePattern.Replace(source, "");
            File.WriteAllText(args[1] + ".hlsl", hlsl);
            var shaders = techniques.SelectMany(t => new[] { (IsVertex: true, Entry: t.Groups[3].Value), (IsVertex: false, Entry: t.Groups[4].Value) }).Distinct().ToList();
            var compiled = shaders.Select(s => CompileShader(args[1] + ".hlsl", s.IsVertex, s.Entry)).ToList();
            // All globals share one constant buffer, _Global, at the offsets glslang gave them.
            var globals = compiled.Where(c => c.Reflection["ubos"] != null)
                .SelectMany(c => c.Reflection["types"][(string)c.Reflection["ubos"][0]["type"]]["members"].AsArray())
                .DistinctBy(member => (string)member["name"]).ToList();
            var stream = new MemoryStream();
            writer = new BinaryWriter(stream);
            // XNB version 5, its size (set below), one type reader, one object: the effect, its size set below.
            Write("XNBd".ToCharArray(), (byte)5, (byte)0, 0, (byte)1, "Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework", 0, (byte)0, (byte)1, 0);
            var start = stream.Position;
            // MGFX version 10 for OpenGL, keyed by a hash of the source; one constant buffer.
            Write("MGFX".ToCharArray(), (byte)10, (byte)0, source.GetHashCode(), 1, "_Global");
            Write((short)compiled.Max(c => (int?)c.Reflection["ubos"]?[0]["block_size"] ?? 0), globals.Count);
            for (var i = 0; i < globals.Count; i++)
                Write(i, (ushort)globals[i]["offset"]);
            Write(shaders.Count);
            foreach (var ((isVertex, entry), (glsl, reflection)) in shaders.Zip(compiled))
            {
                // The GLSL text, no samplers, the constant buffers it reads.
                Write(isVertex, glsl.Length, glsl.ToCharArray(), (byte)0);
                Write(reflection["ubos"] != null ? new byte[] { 1, 0 } : new byte[] { 0 });
                // Attributes keep the vertex entry's parameter names; usage and index come from their semantics.
                var parameters = isVertex ? Regex.Match(hlsl, $@"\b{entry}\s*\(([^)]*)\)").Groups[1].Value : "";
                var attributes = Regex.Matches(parameters, @"(\w+)\s*:\s*([A-Za-z]+)(\d*)");
                Write((byte)attributes.Count);
                foreach (Match attribute in attributes)
                    Write(attribute.Groups[1].Value, (byte)Array.IndexOf(usages, attribute.Groups[2].Value.ToUpperInvariant()),
                        byte.Parse("0" + attribute.Groups[3].Value), (short)0);
            }
            Write(globals.Count);
            foreach (var global in globals)
                WriteParameter((string)global["name"], (string)global["type"], (int?)global["array"]?[0] ?? 0);
            // Each technique: no annotations, one pass with no annotations, its shaders and no render states.
            Write(techniques.Count);
            foreach (var technique in techniques)
                Write(technique.Groups[1].Value, 0, 1, technique.Groups[2].Value, 0, shaders.IndexOf((true, technique.Groups[3].Value)),
                    shaders.IndexOf((false, technique.Groups[4].Value)), false, false, false);
            Write("MGFX".ToCharArray());
            var end = stream.Position;
            stream.Position = 6;
            Write((int)end);
            stream.Position = start - 4;
            Write((int)(end - start));
            File.WriteAllBytes(args[1], stream.ToArray());
        }
        /// <summary>
        /// Writes each value in BinaryWriter's layout for its type.
        /// </summary>
        static void Write(params object[] values)
        {
            foreach (var value in values)
                writer.Write((dynamic)value);
        }
        /// <summary>
        /// A float, vector or matrix of Single; an array has its elements as parameters without names.
        /// </summary>
        static void WriteParameter(string name, string type, int elements)
        {
            var columns = type == "float" ? 1 : type[^1] - '0';
            var rows = type.StartsWith("mat") ? columns : 1;
            Write((byte)(rows > 1 ? 2 : columns > 1 ? 1 : 0), (byte)3, name, "", 0, (byte)rows, (byte)columns, elements);
            for (var i = 0; i < elements; i++)
                WriteParameter("", type, 0);
            Write(0, new byte[elements == 0 ? rows * columns * 4 : 0]);
        }
        /// <summary>
        /// GLSL 1.20, varyings named by location, and the reflection of one entry function.
        /// </summary>
        static (string Glsl, JsonNode Reflection) CompileShader(string hlslPath, bool isVertex, string entry)
        {
            var spirv = $"{hlslPath}.{entry}.spv";
            Run("glslangValidator", $"-D -V -S {(isVertex ? "vert" : "frag")} -e {entry} -DPOSITION0=SV_Position -o {spirv} {hlslPath}");
            var renames = string.Concat(Enumerable.Range(0, 8).Select(n => $" --rename-interface-variable {(isVertex ? "out" : "in")} {n} v{n}"));
            return (Run("spirv-cross", $"{spirv} --version 120 --flatten-ubo --no-420pack-extension{renames}"),
                JsonNode.Parse(Run("spirv-cross", $"{spirv} --reflect")));
        }
        /// <summary>
        /// Runs a tool and returns what it printed; when it fails, its message ends the build.
        /// </summary>
        static string Run(string tool, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(tool, arguments) { RedirectStandardOutput = true });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new InvalidOperationException($"{tool} failed: {output}");
            return output;
        }
    }
}
