// The Revit stand-in (not Autodesk's code): an in-memory document with the elements, transactions,
// families and parameters that the add-in calls, so that its commands run outside Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; private set; }
        public override bool Equals(object obj) { return obj is ElementId && ((ElementId)obj).IntegerValue == IntegerValue; }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(); }
    }

    public class ElementSet { }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; private set; }
    }

    public class Document
    {
        readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        int nextId = 1;
        internal Transaction openTransaction;

        public Document(bool isFamilyDocument = false)
        {
            IsFamilyDocument = isFamilyDocument;
            ActiveView = new View { Document = this };
            if (isFamilyDocument) FamilyManager = new FamilyManager(this);
        }

        public bool IsFamilyDocument { get; private set; }
        public FamilyManager FamilyManager { get; private set; }
        public Creation.Document Create { get { return new Creation.Document(this); } }
        public Creation.FamilyItemFactory FamilyCreate { get { return new Creation.FamilyItemFactory(this); } }
        /// <summary>What the commands deleted, in order, for the host to report.</summary>
        public List<Element> Deleted { get; } = new List<Element>();
        public IEnumerable<Element> Elements { get { return elements.Values; } }
        public View ActiveView { get; private set; }

        /// <summary>Adds an element without a transaction: how the host sets a scene up.</summary>
        public T Add<T>(T element) where T : Element
        {
            element.Document = this;
            element.Id = new ElementId(nextId++);
            elements[element.Id.IntegerValue] = element;
            return element;
        }

        /// <summary>Revit refuses any change outside an open transaction.</summary>
        internal void CheckModifiable()
        {
            if (openTransaction == null)
                throw new Exceptions.InvalidOperationException("Modification of the document is forbidden. Typically, this is because there is no open transaction.");
        }

        /// <summary>What a rollback restores: the elements and the deleted list as they are now.</summary>
        internal Action Snapshot()
        {
            List<Element> kept = elements.Values.ToList();
            int deleted = Deleted.Count;
            // A rollback here restores only which elements exist and the deleted list, so
            // parameter values, point positions and hidden ids changed inside it stay changed; a
            // Revit rollback undoes every change.
            return () => { elements.Clear(); foreach (Element e in kept) elements[e.Id.IntegerValue] = e; Deleted.RemoveRange(deleted, Deleted.Count - deleted); };
        }

        internal T AddNew<T>(T element) where T : Element
        {
            CheckModifiable();
            return Add(element);
        }

        public Element GetElement(ElementId id)
        {
            Element e;
            return id != null && elements.TryGetValue(id.IntegerValue, out e) ? e : null;
        }

        public Element GetElement(Reference reference) { return GetElement(reference.ElementId); }

        public ICollection<ElementId> Delete(ElementId id)
        {
            CheckModifiable();
            Element e = GetElement(id);
            if (e == null) throw new Exceptions.ArgumentException("The element does not exist in the document.");
            List<ElementId> ids = new List<ElementId> { id };
            FamilyInstance fi = e as FamilyInstance;
            if (fi != null) ids.AddRange(fi.PlacementPointIds);
            // As in Revit, deleting a host deletes the instances hosted on its faces.
            foreach (FamilyInstance hosted in elements.Values.OfType<FamilyInstance>().Where(h => h.Host == e).ToList()) ids.AddRange(Delete(hosted.Id));
            foreach (ElementId d in ids) elements.Remove(d.IntegerValue);
            Deleted.Add(e);
            return ids;
        }

        public bool SaveAs(string path, SaveAsOptions options)
        {
            if (openTransaction != null)
                throw new Exceptions.InvalidOperationException("The document is currently modifiable! Close the transaction before saving.");
            if (File.Exists(path) && !options.OverwriteExistingFile)
                throw new Exceptions.InvalidOperationException("The file already exists: " + path);
            // Not the .rfa format: the family's parameter names, one a line.
            IEnumerable<string> parameters = FamilyManager == null ? new string[0] : FamilyManager.Parameters.Select(p => p.Definition.Name);
            File.WriteAllLines(path, parameters);
            return true;
        }

        /// <summary>
        /// Returns true without doing anything, unlike Revit, which closes the document.
        /// </summary>
        public bool Close() { return true; }

        /// <summary>Loads a family that SaveAs wrote; false when a family of that name is loaded.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            CheckModifiable();
            string name = filename.Substring(Math.Max(filename.LastIndexOf('\\'), filename.LastIndexOf('/')) + 1);
            name = Path.GetFileNameWithoutExtension(name);
            family = null;
            if (!File.Exists(filename) || elements.Values.OfType<Family>().Any(f => f.Name == name)) return false;
            family = Add(new Family { Name = name });
            FamilySymbol symbol = Add(new FamilySymbol { Name = name, Family = family, ParameterNames = File.ReadAllLines(filename).ToList() });
            family.SymbolIds.Add(symbol.Id);
            return true;
        }
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error }

    public class Transaction : IDisposable
    {
        readonly Document doc;
        string name;
        Action rollBack;
        public Transaction(Document document) { doc = document; }
        public Transaction(Document document, string name) { doc = document; this.name = name; }

        public TransactionStatus Start()
        {
            if (string.IsNullOrEmpty(name)) throw new Exceptions.InvalidOperationException("A transaction needs a name to start.");
            if (doc.openTransaction != null) throw new Exceptions.InvalidOperationException("Another transaction is already open in the document.");
            doc.openTransaction = this;
            rollBack = doc.Snapshot();
            return TransactionStatus.Started;
        }

        public TransactionStatus Start(string transactionName) { name = transactionName; return Start(); }

        public TransactionStatus Commit()
        {
            if (doc.openTransaction != this) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            doc.openTransaction = null;
            return TransactionStatus.Committed;
        }

        /// <summary>Rolls the transaction back when it is still open.</summary>
        public void Dispose() { if (doc.openTransaction == this) { rollBack(); doc.openTransaction = null; } }
    }

    public class TransactionGroup : IDisposable
    {
        readonly Document doc;
        string name;
        Action rollBack;
        public TransactionGroup(Document document) { doc = document; }
        public TransactionGroup(Document document, string name) { doc = document; this.name = name; }
        public TransactionStatus Start()
        {
            if (string.IsNullOrEmpty(name)) throw new Exceptions.InvalidOperationException("A transaction group needs a name to start.");
            rollBack = doc.Snapshot();
            return TransactionStatus.Started;
        }
        public TransactionStatus Start(string groupName) { name = groupName; return Start(); }
        public TransactionStatus Commit() { rollBack = null; return TransactionStatus.Committed; }
        /// <summary>Commits the group, merged into one undo step.</summary>
        public TransactionStatus Assimilate() { return Commit(); }
        /// <summary>Rolls back every transaction of the group when it was neither committed nor assimilated.</summary>
        public void Dispose() { if (rollBack != null) rollBack(); }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> items;
        /// <summary>
        /// Iterating works here with no filter applied, while Revit throws when an unfiltered
        /// collector is iterated.
        /// </summary>
        public FilteredElementCollector(Document document) { items = document.Elements.ToList(); }
        public FilteredElementCollector OfClass(Type type) { items = items.Where(type.IsInstanceOfType).ToList(); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            items = items.Where(e => category == BuiltInCategory.OST_Materials && e is Material).ToList();
            return this;
        }
        public IEnumerator<Element> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Element
    {
        readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
        public ElementId Id { get; internal set; }
        public Document Document { get; internal set; }
        public virtual string Name { get; set; }
        public Location Location { get; set; }

        internal Parameter AddParameter(string name) { return parameters[name] = new Parameter(this, name); }
        public IEnumerable<Parameter> Parameters { get { return parameters.Values; } }

        public Parameter LookupParameter(string name)
        {
            Parameter p;
            return parameters.TryGetValue(name, out p) ? p : null;
        }

        public Parameter get_Parameter(BuiltInParameter parameter) { return LookupParameter(parameter.ToString()); }

        public virtual GeometryElement get_Geometry(Options options) { return new GeometryElement(); }
    }

    public class Material : Element { }

    public class Family : Element
    {
        internal readonly HashSet<ElementId> SymbolIds = new HashSet<ElementId>();
        public ISet<ElementId> GetFamilySymbolIds() { return new HashSet<ElementId>(SymbolIds); }
    }

    public class FamilySymbol : Element
    {
        /// <summary>Adaptive placement points of an instance of this type.</summary>
        public int PlacementPoints { get; set; }
        /// <summary>Faces of the type's one solid; 0 gives a type without geometry.</summary>
        public int Faces { get; set; }
        public List<string> ParameterNames { get; set; } = new List<string>();
        public Family Family { get; set; }
        public bool IsActive { get; private set; }
        public void Activate() { Document.CheckModifiable(); IsActive = true; }

        internal FamilyInstance NewInstance()
        {
            if (!IsActive) throw new Exceptions.ArgumentException("The symbol is not active.");
            FamilyInstance fi = Document.AddNew(new FamilyInstance { Symbol = this, Name = Name });
            foreach (string name in ParameterNames) fi.AddParameter(name);
            return fi;
        }
    }

    public class FamilyInstance : Element
    {
        internal readonly List<ElementId> PlacementPointIds = new List<ElementId>();
        public FamilySymbol Symbol { get; internal set; }
        /// <summary>The element whose face hosts this instance.</summary>
        public Element Host { get; internal set; }
        public MEPModel MEPModel { get; } = new MEPModel();

        public override GeometryElement get_Geometry(Options options)
        {
            GeometryElement ge = new GeometryElement();
            if (Symbol != null && Symbol.Faces > 0)
            {
                GeometryElement symbolGeometry = new GeometryElement { new Solid(Symbol.Faces, this) };
                ge.Add(new GeometryInstance(symbolGeometry));
            }
            return ge;
        }
    }

    public class MEPModel { public ConnectorManager ConnectorManager { get; set; } }
    public class MEPSystem : Element { public ConnectorManager ConnectorManager { get; set; } }
    public class MEPCurve : Element { public ConnectorManager ConnectorManager { get; set; } }
    public class ConnectorManager { public ConnectorSet Connectors { get; } = new ConnectorSet(); }

    public class Connector
    {
        public Connector(XYZ origin) { Origin = origin; }
        public XYZ Origin { get; private set; }
    }

    public class ConnectorSet
    {
        readonly List<Connector> items = new List<Connector>();
        public void Insert(Connector connector) { items.Add(connector); }
        public ConnectorSetIterator ForwardIterator() { return new ConnectorSetIterator(items); }
    }

    public class ConnectorSetIterator
    {
        readonly List<Connector> items;
        int index = -1;
        internal ConnectorSetIterator(List<Connector> items) { this.items = items; }
        public bool MoveNext() { return ++index < items.Count; }
        public object Current { get { return items[index]; } }
    }

    public class Location { }
    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; private set; }
    }

    public class ReferencePoint : Element
    {
        XYZ position;
        public XYZ Position
        {
            get { return position; }
            set { if (Document != null) Document.CheckModifiable(); position = value; }
        }
    }

    public class CurveElement : Element
    {
        Curve curve;
        public Curve GeometryCurve
        {
            get { return curve; }
            // Setting the curve needs no open transaction here, unlike Revit.
            set { curve = value; curve.Reference = new Reference(this); }
        }
    }
    public class ModelCurve : CurveElement { }
    public class ModelArc : ModelCurve { }
    public class ModelNurbSpline : ModelCurve { }

    public class CurveByPoints : CurveElement
    {
        public bool Visible { get; set; } = true;
    }

    public class SketchPlane : Element
    {
        public Plane Plane { get; private set; }
        public static SketchPlane Create(Document document, Plane plane) { return document.AddNew(new SketchPlane { Plane = plane }); }
    }

    public class Form : Element { }

    public class View : Element
    {
        public ISet<ElementId> Hidden { get; } = new HashSet<ElementId>();
        /// <summary>
        /// Any id is recorded here, even the id of a missing element, while Revit throws for
        /// elements that cannot be hidden.
        /// </summary>
        public void HideElements(ICollection<ElementId> elementIdSet) { foreach (ElementId id in elementIdSet) { Document.CheckModifiable(); Hidden.Add(id); } }
    }

    public class PolyLine { }

    public class Parameter
    {
        internal Parameter(Element element, string name) { this.element = element; Definition = new Definition { Name = name }; }
        readonly Element element;
        object value;
        public Definition Definition { get; private set; }
        public bool HasValue { get { return value != null; } }
        public bool Set(double v) { element.Document.CheckModifiable(); value = v; return true; }
        public bool Set(ElementId v) { element.Document.CheckModifiable(); value = v; return true; }
        public double AsDouble() { return value is double ? (double)value : 0; }
        public ElementId AsElementId() { return value as ElementId; }
    }

    public class Definition { public string Name { get; internal set; } }

    public class FamilyParameter { public Definition Definition { get; internal set; } }
    public class FamilyType { public string Name { get; internal set; } }

    public class FamilyManager
    {
        readonly Document doc;
        internal readonly List<FamilyParameter> Parameters = new List<FamilyParameter>();
        readonly Dictionary<FamilyParameter, ElementId> values = new Dictionary<FamilyParameter, ElementId>();
        internal readonly Dictionary<Parameter, FamilyParameter> Associations = new Dictionary<Parameter, FamilyParameter>();
        internal FamilyManager(Document doc) { this.doc = doc; }
        public FamilyType CurrentType { get; private set; }

        public FamilyType NewType(string typeName) { doc.CheckModifiable(); return CurrentType = new FamilyType { Name = typeName }; }

        /// <summary>
        /// The group, the type and the instance flag are ignored here, while Revit creates the
        /// parameter with them.
        /// </summary>
        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance)
        {
            doc.CheckModifiable();
            if (Parameters.Any(p => p.Definition.Name == parameterName)) throw new Exceptions.ArgumentException("The parameter name is already in use.");
            FamilyParameter fp = new FamilyParameter { Definition = new Definition { Name = parameterName } };
            Parameters.Add(fp);
            return fp;
        }

        public void Set(FamilyParameter familyParameter, ElementId value)
        {
            doc.CheckModifiable();
            if (CurrentType == null) throw new Exceptions.InvalidOperationException("There is no current type.");
            values[familyParameter] = value;
        }

        /// <summary>
        /// Any non-null parameter passes here, while Revit's answer depends on the parameter.
        /// </summary>
        public bool CanElementParameterBeAssociated(Parameter elementParameter) { return elementParameter != null; }

        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            doc.CheckModifiable();
            Associations[elementParameter] = familyParameter;
        }
    }

    public class SaveAsOptions { public bool OverwriteExistingFile { get; set; } }

    public class Options { public bool ComputeReferences { get; set; } }

    public static class AdaptiveComponentInstanceUtils
    {
        public static FamilyInstance CreateAdaptiveComponentInstance(Document doc, FamilySymbol familySymbol)
        {
            if (familySymbol == null) throw new Exceptions.ArgumentNullException("familySymbol");
            FamilyInstance fi = familySymbol.NewInstance();
            for (int i = 0; i < familySymbol.PlacementPoints; i++)
                fi.PlacementPointIds.Add(doc.AddNew(new ReferencePoint { Position = XYZ.Zero }).Id);
            return fi;
        }

        public static IList<ElementId> GetInstancePlacementPointElementRefIds(FamilyInstance famInst) { return famInst.PlacementPointIds.ToList(); }
    }

    public static class UnitUtils
    {
        /// <summary>Millimetres, the one unit that the add-in converts, to feet.</summary>
        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit) { return value / 304.8; }
    }

    public enum DisplayUnitType { DUT_MILLIMETERS }
    public enum BuiltInParameter { MATERIAL_ID_PARAM }
    public enum BuiltInParameterGroup { PG_ADSK_MODEL_PROPERTIES }
    public enum BuiltInCategory { OST_Materials }
    public enum ParameterType { Material }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        protected readonly DB.Document doc;
        internal Document(DB.Document doc) { this.doc = doc; }

        /// <summary>A face-hosted instance at the point.</summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            // The reference direction is ignored here, while Revit uses it to orient the instance.
            if (face == null || symbol == null) throw new Exceptions.ArgumentNullException(face == null ? "face" : "symbol");
            FamilyInstance fi = symbol.NewInstance();
            fi.Location = new LocationPoint(location);
            fi.Host = face.Owner;
            return fi;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            if (symbol == null) throw new Exceptions.ArgumentNullException("symbol");
            FamilyInstance fi = symbol.NewInstance();
            fi.Location = new LocationPoint(location);
            return fi;
        }

        /// <summary>
        /// The sketch plane is ignored here, while Revit throws when the curve does not lie in that
        /// plane.
        /// </summary>
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            ModelCurve mc = curve is Arc ? new ModelArc() : curve is NurbSpline ? (ModelCurve)new ModelNurbSpline() : new ModelCurve();
            doc.AddNew(mc).GeometryCurve = curve;
            return mc;
        }
    }

    public class FamilyItemFactory : Document
    {
        internal FamilyItemFactory(DB.Document doc) : base(doc) { }

        public ReferencePoint NewReferencePoint(XYZ position) { return doc.AddNew(new ReferencePoint { Position = position }); }

        /// <summary>A curve through the points, in their order.</summary>
        public CurveByPoints NewCurveByPoints(ReferencePointArray points)
        {
            CurveByPoints c = doc.AddNew(new CurveByPoints());
            c.GeometryCurve = HermiteSpline.Create(points.Items.Select(p => p.Position).ToList(), false);
            return c;
        }

        /// <summary>A form swept along one path and blended between two profiles.</summary>
        public Form NewSweptBlendForm(bool isSolid, ReferenceArray path, ReferenceArrayArray profiles)
        {
            // Only the numbers of paths and profiles and the existence of the references are
            // checked here. The form made here has no geometry whatever isSolid says, while Revit
            // builds the swept solid or void from the curves.
            if (path.Size != 1 || profiles.Size != 2 || profiles.Items.Any(p => p.Size == 0))
                throw new Exceptions.ArgumentException("A swept blend needs one path and two profiles.");
            if (path.Items.Concat(profiles.Items.SelectMany(p => p.Items)).Any(r => doc.GetElement(r) == null))
                throw new Exceptions.ArgumentException("A reference is not in this document.");
            Form form = doc.AddNew(new Form());
            form.AddParameter(BuiltInParameter.MATERIAL_ID_PARAM.ToString());
            return form;
        }
    }
}

namespace Autodesk.Revit.DB.Structure { public enum StructuralType { NonStructural } }
// Namespaces that the add-in imports and does not use.
namespace Autodesk.Revit.DB.Analysis { public class NamespacePlaceholder { } }
namespace Autodesk.Revit.DB.Plumbing { public class NamespacePlaceholder { } }
namespace Autodesk.Revit.DB.Areas { public class NamespacePlaceholder { } }
namespace Autodesk.Revit.DB.Visual { public class NamespacePlaceholder { } }
