// A stand-in for Visio, the host: one window showing the active document's one page.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Visio
{
    public delegate void EApplication_DocumentOpenedEventHandler(Document doc);

    public delegate void EApplication_DocumentCreatedEventHandler(Document doc);

    public class Application
    {
        public CommandBars CommandBars { get; } = new CommandBars();
        /// <summary>Set to switch to the window of another open document.</summary>
        public Window ActiveWindow { get; set; }
        public event EApplication_DocumentOpenedEventHandler DocumentOpened;
        public event EApplication_DocumentCreatedEventHandler DocumentCreated;

        /// <summary>Opens a document whose page holds shapes of the given names.</summary>
        public Document OpenDocument(string name, params string[] shapeNames)
        {
            Document document = new Document { Name = name };
            ActiveWindow = new Window(new Page(shapeNames)) { Document = document };
            DocumentOpened?.Invoke(document);
            return document;
        }

        /// <summary>Creates a new document with an empty page.</summary>
        public Document CreateDocument(string name)
        {
            Document document = new Document { Name = name };
            ActiveWindow = new Window(new Page()) { Document = document };
            DocumentCreated?.Invoke(document);
            return document;
        }
    }

    public class Document
    {
        public string Name { get; set; }
    }

    /// <summary>A plain object, as Visio's COM window is no Windows Forms control.</summary>
    public class Window
    {
        private readonly Page page;
        /// <summary>The shapes that the user has selected.</summary>
        public readonly List<Shape> Selected = new List<Shape>();

        public Window(Page page) { this.page = page; }

        public Document Document { get; set; }
        public object PageAsObj { get { return page; } }
        /// <summary>What is selected at this moment, as a new object.</summary>
        public Selection Selection { get { return new Selection(Selected); } }
    }

    public class Page
    {
        public Page(params string[] shapeNames)
        {
            Shapes = new Shapes(shapeNames.Select(name => new Shape { Name = name }));
        }

        public Shapes Shapes { get; }
    }

    /// <summary>A list of shapes with a 1-based indexer.</summary>
    public class ShapeList
    {
        private readonly List<Shape> shapes;

        public ShapeList(IEnumerable<Shape> shapes) { this.shapes = new List<Shape>(shapes); }

        public int Count { get { return shapes.Count; } }
        public Shape this[int index] { get { return shapes[index - 1]; } }
    }

    public class Shapes : ShapeList
    {
        public Shapes(IEnumerable<Shape> shapes) : base(shapes) { }
    }

    public class Selection : ShapeList
    {
        public Selection(IEnumerable<Shape> shapes) : base(shapes) { }
    }

    public class Shape
    {
        public string Name { get; set; }

        /// <summary>Writes the shape, a labelled box, as SVG to fileName.</summary>
        public void Export(string fileName)
        {
            File.WriteAllText(fileName,
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"120\" height=\"60\">"
                + "<rect x=\"1\" y=\"1\" width=\"118\" height=\"58\" fill=\"white\" stroke=\"black\"/>"
                + "<text x=\"60\" y=\"35\" text-anchor=\"middle\">" + SecurityElement.Escape(Name) + "</text></svg>\n");
        }
    }
}
