using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace talvirel.Tests
{
    /// <summary>Each test runs in a new temporary current folder, with standard output captured.</summary>
    public abstract class HostTest : IDisposable
    {
        readonly string oldDirectory = Directory.GetCurrentDirectory();
        readonly TextWriter oldOut = Console.Out;
        protected readonly StringWriter Output = new StringWriter();
        protected const double Mm = 1 / 304.8;

        protected HostTest()
        {
            string dir = Path.Combine(Path.GetTempPath(), "talvirel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            Console.SetOut(Output);
        }

        public void Dispose()
        {
            Console.SetOut(oldOut);
            Directory.SetCurrentDirectory(oldDirectory);
        }

        protected static Document Scene() { return RevitHost.Program.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scene.json")); }

        /// <summary>Runs the command on the sample scene through the start program, with the picks by element number.</summary>
        protected static Document Run(string command, params int[] picks)
        {
            Document doc = Scene();
            RevitHost.Program.Run("CatenaryTools." + command, doc, picks);
            return doc;
        }

        protected static List<FamilyInstance> Placed(Document doc, string family)
        {
            return doc.Elements.OfType<FamilyInstance>().Where(f => f.Symbol != null && f.Name == family).ToList();
        }

        protected static List<XYZ> Points(FamilyInstance fi)
        {
            return AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(fi).Select(id => ((ReferencePoint)fi.Document.GetElement(id)).Position).ToList();
        }

        protected static XYZ At(FamilyInstance fi) { return ((LocationPoint)fi.Location).Point; }

        protected static void Near(XYZ expected, XYZ actual)
        {
            Assert.True(expected.IsAlmostEqualTo(actual, 1e-6), "expected " + expected + ", got " + actual);
        }

        protected static XYZ Mid(XYZ a, XYZ b) { return (a + b) / 2; }

        /// <summary>
        /// Checks each dropper span in placement order: the messenger's middle point 500 mm below the
        /// midpoint of its ends, the contact wire, 7 droppers whose L is the distance up to the sagged
        /// messenger (640 mm less at the ends), 4 inclined droppers, and the temporary 参考面 hidden, not deleted.
        /// Returns the messenger's and contact wire's points of each span.
        /// </summary>
        protected static List<Tuple<List<XYZ>, List<XYZ>>> Spans(Document doc)
        {
            List<Tuple<List<XYZ>, List<XYZ>>> spans = new List<Tuple<List<XYZ>, List<XYZ>>>();
            List<FamilyInstance> placed = doc.Elements.OfType<FamilyInstance>().Where(f => f.Symbol != null).ToList();
            foreach (FamilyInstance messenger in placed.Where(f => f.Name == "承力索"))
            {
                List<FamilyInstance> span = placed.SkipWhile(f => f != messenger).Skip(1).TakeWhile(f => f.Name != "承力索").ToList();
                List<XYZ> top = Points(messenger), bottom = Points(span[0]);
                Assert.Equal("接触网线", span[0].Name);
                Near(Mid(top[0], top[2]) - new XYZ(0, 0, 500 * Mm), top[1]);
                HermiteSpline sag = HermiteSpline.Create(top, false);
                List<FamilyInstance> droppers = span.Where(f => f.Name == "整体吊弦").ToList();
                Assert.Equal(7, droppers.Count);
                Assert.Equal(4, span.Count(f => f.Name == "斜拉吊弦"));
                Line wire = Line.CreateBound(bottom[0], bottom[1]);
                for (int i = 0; i < 7; i++)
                {
                    XYZ at = At(droppers[i]);
                    Assert.True(wire.Distance(at) < 1e-6);
                    double end = i >= 5 ? 640 : 0;
                    Assert.Equal(sag.Distance(at) / Mm - end, droppers[i].LookupParameter("L").AsDouble() / Mm, 3);
                }
                // The five inner droppers, then the ends 4500 mm in from each contact-wire end.
                Assert.Equal(4500, At(droppers[5]).DistanceTo(bottom[0]) / Mm, 3);
                Assert.Equal(4500, At(droppers[6]).DistanceTo(bottom[1]) / Mm, 3);
                Near(Mid(bottom[0], bottom[1]), At(droppers[2]));
                spans.Add(Tuple.Create(top, bottom));
            }
            Assert.Equal(spans.Count, Placed(doc, "参考面").Count(f => doc.ActiveView.Hidden.Contains(f.Id)));
            Assert.Empty(doc.Deleted);
            return spans;
        }
    }
}
