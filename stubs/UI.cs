// The Revit stand-in (not Autodesk's code): the command interfaces, the application, picks that
// the host queues, dialogs written to standard output, and the ribbon objects, as the add-in calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }
    public enum RegenerationOption { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; private set; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message) { Source = "RevitAPI"; }
    }
    public class InvalidOperationException : ApplicationException { public InvalidOperationException(string message) : base(message) { } }
    public class ArgumentException : ApplicationException { public ArgumentException(string message) : base(message) { } }
    public class ArgumentNullException : ArgumentException { public ArgumentNullException(string name) : base("The input argument \"" + name + "\" of function is null.") { } }
    public class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException(string message) : base(message) { } }
    public class OperationCanceledException : ApplicationException { public OperationCanceledException(string message) : base(message) { } }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>Revit 2016's family-templates folder (Chinese content).</summary>
        public string FamilyTemplatePath { get; set; } = "C:\\ProgramData\\Autodesk\\RVT 2016\\Family Templates\\Chinese";

        /// <summary>A new, empty family document; the template's content is not read.</summary>
        public Document NewFamilyDocument(string templateFileName) { return new Document(true); }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; private set; }
    }

    public class UIApplication
    {
        public UIApplication(Document document) { ActiveUIDocument = new UIDocument(document); }
        public UIDocument ActiveUIDocument { get; private set; }
        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; private set; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public enum TaskDialogResult { None, Ok }

    public static class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
            return TaskDialogResult.Ok;
        }
    }

    public class UIControlledApplication
    {
        public List<string> Tabs { get; } = new List<string>();
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        /// <summary>
        /// A tab name already in Tabs is added again, where Revit throws an ArgumentException for a
        /// duplicate tab.
        /// </summary>
        public void CreateRibbonTab(string tabName) { Tabs.Add(tabName); }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!Tabs.Contains(tabName)) throw new Exceptions.ArgumentException("The tab does not exist: " + tabName);
            RibbonPanel panel = new RibbonPanel { Name = panelName };
            Panels.Add(panel);
            return panel;
        }
    }

    public class RibbonItem { public string Name { get; internal set; } }

    public class RibbonPanel
    {
        public string Name { get; internal set; }
        public List<PushButtonData> Items { get; } = new List<PushButtonData>();
        public RibbonItem AddItem(PushButtonData itemData) { Items.Add(itemData); return new RibbonItem { Name = itemData.Name }; }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name; Text = text; AssemblyName = assemblyName; ClassName = className;
        }
        public string Name { get; private set; }
        public string Text { get; private set; }
        public string AssemblyName { get; private set; }
        public string ClassName { get; private set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element, Face }

    public class Selection
    {
        /// <summary>The elements that the user will pick, in order (the host fills it).</summary>
        public Queue<Element> Picks { get; } = new Queue<Element>();

        /// <summary>The next queued pick; none left is the user pressing Esc.</summary>
        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            if (Picks.Count == 0) throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
            // objectType is ignored: a Face pick returns a reference to the whole element, where
            // Revit returns a reference to the picked face.
            return new Reference(Picks.Dequeue());
        }

        /// <summary>Every queued pick, as one box selection.</summary>
        public IList<Element> PickElementsByRectangle(string statusPrompt)
        {
            if (Picks.Count == 0) throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
            List<Element> picked = Picks.ToList();
            Picks.Clear();
            return picked;
        }
    }
}
