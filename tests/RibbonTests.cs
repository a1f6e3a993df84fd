/*
 * Reads the string literals that RibbonStart.OnStartup loads, by walking its IL bytes instead of
 * running it. It then checks that the command class names and icon paths are 18 distinct each,
 * that every class is an IExternalCommand, and that every icon file exists in the shipped img
 * folder. It also checks that the manifest beside the assembly registers the ribbon class as an
 * Application and names the same installed assembly path that OnStartup uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Linq;
using Autodesk.Revit.UI;
using Xunit;

namespace talvirel.Tests
{
    /// <summary>WPF does not run here, so OnStartup is read from its IL, not run.</summary>
    public class RibbonTests
    {
        /// <summary>
        /// Keys are OpCode.Value, so two-byte opcodes sit under their 0xFE-prefixed short value.
        /// </summary>
        static readonly Dictionary<short, OpCode> Codes = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        static List<string> Literals(MethodInfo method)
        {
            byte[] il = method.GetMethodBody().GetILAsByteArray();
            List<string> literals = new List<string>();
            for (int i = 0; i < il.Length;)
            {
                // A 0xFE byte starts a two-byte opcode, whose second byte picks the instruction.
                OpCode op = il[i] == 0xFE ? Codes[(short)(0xFE00 | il[i + 1])] : Codes[il[i]];
                // Size counts only the opcode bytes, so i now points at the operand.
                i += op.Size;
                // The ldstr operand is a 4-byte string token; the switch below still skips it.
                if (op == OpCodes.Ldstr) literals.Add(method.Module.ResolveString(BitConverter.ToInt32(il, i)));
                switch (op.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget: case OperandType.ShortInlineI: case OperandType.ShortInlineVar: i += 1; break;
                    case OperandType.InlineVar: i += 2; break;
                    case OperandType.InlineI8: case OperandType.InlineR: i += 8; break;
                    // A switch operand is a 4-byte count followed by that many 4-byte targets, so
                    // 3 targets skip 16 bytes.
                    case OperandType.InlineSwitch: i += 4 + 4 * BitConverter.ToInt32(il, i); break;
                    // Tokens, int32, float32 and long branch targets are all 4 bytes.
                    default: i += 4; break;
                }
            }
            return literals;
        }

        [Fact]
        public void EveryButtonNamesACommandAndAnIconThatShipsAndTheManifestNamesTheRibbon()
        {
            Assembly addin = Assembly.Load("talvirel");
            Type ribbon = addin.GetType("CatenaryTools.RibbonStart");
            List<string> literals = Literals(ribbon.GetMethod("OnStartup"));
            List<string> classes = literals.Where(s => s.StartsWith("CatenaryTools.")).ToList();
            // The icon folder is a const, so each literal is the whole installed path of the icon.
            List<string> icons = literals.Where(s => s.EndsWith(".png")).ToList();
            Assert.Equal(18, classes.Distinct().Count());
            Assert.All(classes, c => Assert.True(typeof(IExternalCommand).IsAssignableFrom(addin.GetType(c)), c));
            Assert.Equal(18, icons.Distinct().Count());
            string folder = Path.GetDirectoryName(new Uri(addin.CodeBase).LocalPath);
            XElement manifest = XDocument.Load(Path.Combine(folder, "talvirel.addin")).Root.Element("AddIn");
            string installed = (string)manifest.Element("Assembly");
            // Everything up to the last backslash, plus img, so "a\talvirel.dll" gives "a\img\".
            string imgFolder = installed.Substring(0, installed.LastIndexOf('\\') + 1) + "img\\";
            Assert.All(icons, i => Assert.True(i.StartsWith(imgFolder) && File.Exists(Path.Combine(folder, "img", i.Substring(imgFolder.Length))), i));
            Assert.Equal("Application", (string)manifest.Attribute("Type"));
            Assert.Equal(ribbon.FullName, (string)manifest.Element("FullClassName"));
            Assert.True(typeof(IExternalApplication).IsAssignableFrom(ribbon));
            Assert.Contains(installed, literals);
        }
    }
}
