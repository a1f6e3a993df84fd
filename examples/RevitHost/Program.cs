// The start: does Revit's part and no more. It opens a scene file, creates the command named like a
// ribbon button's class from talvirel.dll, queues the picks, runs it and prints what it placed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;

namespace RevitHost
{
    public static class Program
    {
        /// <summary>
        /// Expects the command class and the scene file, then any number of element numbers to
        /// pick. Fewer than two arguments prints the usage and returns 2. A pick that is not an
        /// integer makes int.Parse throw after the scene is loaded but before the command runs.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: RevitHost <command class> <scene file> [numbers of the scene's elements to pick, in order]");
                return 2;
            }
            Run(args[0], Load(args[1]), args.Skip(2).Select(int.Parse).ToArray());
            // Returns 0 whatever Result the command gives; only the printed line shows that
            // result.
            return 0;
        }

        /// <summary>The scene in feet: elements first (numbered from 1 in their order), then families and materials.</summary>
        public static Document Load(string path)
        {
            // The file must hold the arrays "elements", "families" and "materials", because each
            // one is looped over directly.
            JObject scene = JObject.Parse(File.ReadAllText(path));
            Document doc = new Document();
            // Document.Add numbers elements from 1 in call order, so the third entry here becomes
            // element 3, the number a pick refers to. Families and materials are added afterwards
            // and get the numbers that follow.
            foreach (JObject e in scene["elements"])
            {
                if (e["curve"] != null)
                {
                    // An entry with "curve" becomes a model curve through those points, in their
                    // order, and takes no location or connectors.
                    doc.Add(new ModelCurve { Name = (string)e["name"] }).GeometryCurve = HermiteSpline.Create(e["curve"].Select(Point).ToList(), false);
                    continue;
                }
                FamilyInstance fi = doc.Add(new FamilyInstance { Name = (string)e["name"], Location = new LocationPoint(Point(e["location"])) });
                if (e["connectors"] != null)
                {
                    // Connectors keep the order of the "connectors" list, and each one is a point
                    // in feet.
                    fi.MEPModel.ConnectorManager = new ConnectorManager();
                    foreach (JToken c in e["connectors"]) fi.MEPModel.ConnectorManager.Connectors.Insert(new Connector(Point(c)));
                }
            }
            // A family without "points", "faces" or "parameters" gets 0, 0 and an empty list,
            // which means no adaptive points and no geometry.
            foreach (JObject f in scene["families"])
                doc.Add(new FamilySymbol { Name = (string)f["name"], PlacementPoints = (int?)f["points"] ?? 0, Faces = (int?)f["faces"] ?? 0, ParameterNames = f["parameters"]?.ToObject<List<string>>() ?? new List<string>() });
            foreach (JToken m in scene["materials"]) doc.Add(new Material { Name = (string)m });
            return doc;
        }

        /// <summary>
        /// Reads a three-number array as x, y, z; a shorter array throws.
        /// </summary>
        static XYZ Point(JToken p) { return new XYZ((double)p[0], (double)p[1], (double)p[2]); }

        /// <summary>Runs the command as Revit does when its button is pressed, then prints what changed.</summary>
        public static Result Run(string className, Document doc, params int[] picks)
        {
            UIApplication app = new UIApplication(doc);
            // Picks are queued in argument order, and each one is the element with that number; a
            // number with no element queues null.
            foreach (int p in picks) app.ActiveUIDocument.Selection.Picks.Enqueue(doc.GetElement(new ElementId(p)));
            // These are the ids present before the command runs, so the elements it adds are the
            // ones reported as placed.
            HashSet<ElementId> before = new HashSet<ElementId>(doc.Elements.Select(e => e.Id));
            // GetType with true throws when talvirel has no class of that full name, so the name
            // must include its namespace.
            IExternalCommand command = (IExternalCommand)Activator.CreateInstance(Assembly.Load("talvirel").GetType(className, true));
            string message = "";
            Result result = command.Execute(new ExternalCommandData(app), ref message, new ElementSet());
            // Runs each form the command left open until all of them are closed, so modeless
            // dialogs get to act before the report.
            while (System.Windows.Forms.Application.OpenForms.Count > 0)
                System.Windows.Forms.Application.Run(System.Windows.Forms.Application.OpenForms[0]);
            // Reference points are left out because Describe prints them as the placement points
            // of their instance.
            foreach (Element e in doc.Elements.Where(e => !before.Contains(e.Id) && !(e is ReferencePoint)))
                Console.WriteLine("placed " + Describe(e));
            foreach (Element e in doc.Deleted) Console.WriteLine("deleted #" + e.Id + " " + e.Name);
            foreach (ElementId id in doc.ActiveView.Hidden) Console.WriteLine("hidden #" + id + " " + doc.GetElement(id).Name);
            Console.WriteLine(className + ": " + result);
            return result;
        }

        static string Describe(Element e)
        {
            string s = "#" + e.Id + " " + e.GetType().Name + " " + e.Name;
            FamilyInstance fi = e as FamilyInstance;
            // Adaptive instances list the position of each placement point, in the order its ids
            // are returned.
            if (fi != null && fi.Symbol.PlacementPoints > 0)
                s += " points " + string.Join(" ", AdaptiveComponentInstanceUtils.GetInstancePlacementPointElementRefIds(fi).Select(id => ((ReferencePoint)e.Document.GetElement(id)).Position));
            if (e.Location is LocationPoint) s += " at " + ((LocationPoint)e.Location).Point;
            // An element-id value prints the referenced element's name. Otherwise the value in
            // feet is printed in millimetres; for example, 0.5 ft gives 152.4mm.
            foreach (Parameter p in e.Parameters.Where(p => p.HasValue))
                s += " " + p.Definition.Name + "=" + (p.AsElementId() != null ? e.Document.GetElement(p.AsElementId()).Name : (p.AsDouble() * 304.8).ToString("0.0") + "mm");
            return s;
        }
    }
}
