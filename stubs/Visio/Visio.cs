// Stand-in for Microsoft.Office.Interop.Visio: Visio is a Windows drawing program that no registry serves
// and that cannot run here. This keeps drawings, stencils, shapes and their cells in memory and draws
// nothing. A stencil file is read in the stand-in's own plain form, one master name a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Visio
{
    public enum VisSectionIndices { visSectionObject, visSectionConnectionPts }

    public enum VisRowIndices { visRowXFormOut, visRowXForm1D, visRowLine, visRowPageLayout, visRowTextXForm, visRowLast }

    public enum VisCellIndices
    {
        visXFormPinX, visXFormWidth, vis1DBeginX, vis1DEndX, visLineEndArrow, visPLOPlaceTopToBottom, visPLOPlaceStyle,
        visCnnctX, visCnnctY, visCharacterSize
    }

    public enum VisRowTags { visTagCnnctPt }

    [Flags]
    public enum VisOpenSaveArgs { visOpenRO = 1, visOpenDocked = 2 }

    public enum VisPLOPlace { visPLOPlaceTopToBottom = 1 }

    public enum VisPLOPlaceStyle { visPLOPlaceStyleBlock = 1 }

    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
        }

        public Documents Documents { get; }
        public CommandBars CommandBars { get; } = new CommandBars();
    }

    public class Documents : IEnumerable
    {
        // Visio's own stencils, which Visio finds by their name alone.
        private static readonly Dictionary<string, string[]> visioStencils = new Dictionary<string, string[]>
        {
            { "Basic Flowchart Shapes (US units).vss", new[] { "Dynamic connector" } }
        };
        private readonly List<Document> documents = new List<Document>();

        internal Documents(Application application)
        {
            Application = application;
        }

        public Application Application { get; }

        public Document this[object NameOrIndex] =>
            documents.FirstOrDefault(d => d.Name.Equals(NameOrIndex) || d.FullName.Equals(NameOrIndex))
            ?? throw new COMException("No open document is named " + NameOrIndex);

        /// <summary>
        /// FileName is ignored here, whereas Visio bases the new drawing on the template it names.
        /// The name counts every open document, stencils included, so a drawing added after one
        /// stencil is "Drawing2".
        /// </summary>
        public Document Add(string FileName)
        {
            Document drawing = new Document("Drawing" + (documents.Count + 1), new string[0]);
            drawing.Pages.Add(new Page(Application));
            documents.Add(drawing);
            return drawing;
        }

        public Document OpenEx(string FileName, short Flags)
        {
            string[] masterNames;
            if (!visioStencils.TryGetValue(FileName, out masterNames))
            {
                string path = FileName.Replace('\\', '/');
                if (!File.Exists(path)) throw new COMException("File not found: " + FileName);
                masterNames = File.ReadAllLines(path).Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
            }
            Document stencil = new Document(FileName, masterNames);
            documents.Add(stencil);
            return stencil;
        }

        public IEnumerator GetEnumerator() => documents.GetEnumerator();
    }

    public class Document
    {
        internal Document(string fullName, string[] masterNames)
        {
            FullName = fullName;
            Name = Path.GetFileName(fullName.Replace('\\', '/'));
            Masters = new Masters(masterNames.Select(name => new Master(name)).ToList());
        }

        public string Name { get; }
        public string FullName { get; }
        public Pages Pages { get; } = new Pages();
        public Masters Masters { get; }
    }

    public class Pages : IEnumerable
    {
        private readonly List<Page> pages = new List<Page>();

        /// <summary>
        /// Only a number works here, because Convert.ToInt32 turns a page name into a
        /// FormatException, whereas Visio's Pages also finds a page by its name.
        /// </summary>
        public Page this[object Index] => pages[Convert.ToInt32(Index) - 1];

        internal void Add(Page page) => pages.Add(page);

        public IEnumerator GetEnumerator() => pages.GetEnumerator();
    }

    public class Masters
    {
        private readonly List<Master> masters;

        internal Masters(List<Master> masters)
        {
            this.masters = masters;
        }

        public int Count => masters.Count;

        public Master get_ItemU(object NameUOrIndex)
        {
            if (!(NameUOrIndex is string)) return masters[Convert.ToInt32(NameUOrIndex) - 1];
            return masters.FirstOrDefault(master => master.Name.Equals(NameUOrIndex))
                ?? throw new COMException("No master is named " + NameUOrIndex);
        }
    }

    public class Master
    {
        internal Master(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Layers
    {
    }

    public class Page
    {
        internal Page(Application application)
        {
            Application = application;
            PageSheet = new Shape(this, 0, "ThePage", null);
        }

        public Application Application { get; }
        public string Name { get; set; } = "Page-1";
        public Shape PageSheet { get; }
        public Layers Layers { get; } = new Layers();
        // The page's shapes, back to front.
        public List<Shape> Shapes { get; } = new List<Shape>();

        public Shape Drop(object ObjectToDrop, double xPos, double yPos)
        {
            Master master = (Master)ObjectToDrop;
            Shape shape = new Shape(this, Shapes.Count + 1, master.Name, master);
            shape.get_CellsU("PinX").ResultIUForce = xPos;
            shape.get_CellsU("PinY").ResultIUForce = yPos;
            Shapes.Add(shape);
            return shape;
        }

        /// <summary>
        /// Only the file's existence is checked here. Nothing of its content reaches the shape, and
        /// the shape is named after the file.
        /// </summary>
        public Shape Import(string FileName)
        {
            string path = FileName.Replace('\\', '/');
            if (!File.Exists(path)) throw new COMException("File not found: " + FileName);
            Shape shape = new Shape(this, Shapes.Count + 1, Path.GetFileName(path), null);
            Shapes.Add(shape);
            return shape;
        }

        // Shapes have no size here, so there is nothing to fit the page to.
        public void ResizeToFitContents()
        {
        }
    }

    public class Shape
    {
        private readonly Dictionary<string, Cell> cells = new Dictionary<string, Cell>();

        internal Shape(Page page, int id, string name, Master master)
        {
            ContainingPage = page;
            ID = id;
            Name = name;
            Master = master;
        }

        public Page ContainingPage { get; }
        public int ID { get; }
        public string Name { get; }
        public Master Master { get; }
        public string Text { get; set; }
        public Characters Characters => new Characters();

        /// <summary>
        /// Any cell name gives a cell here, made blank on first use, so a misspelt name goes
        /// unnoticed, whereas Visio raises an error for a cell that does not exist. The
        /// locale-specific get_Cells shares the same cells.
        /// </summary>
        public Cell get_CellsU(string localeIndependentCellName) => CellAt(localeIndependentCellName);

        public Cell get_Cells(string localeSpecificCellName) => CellAt(localeSpecificCellName);

        public Cell get_CellsSRC(short Section, short Row, short Column) => CellAt(Section + "," + Row + "," + Column);

        private Cell CellAt(string key)
        {
            Cell cell;
            if (!cells.TryGetValue(key, out cell)) cells[key] = cell = new Cell(this);
            return cell;
        }

        // A row's cells come into being here when they are first asked for.
        public void AddRow(short Section, short Row, short RowTag)
        {
        }

        public void BringToFront()
        {
            ContainingPage.Shapes.Remove(this);
            ContainingPage.Shapes.Add(this);
        }

        public void SendBackward()
        {
            int index = ContainingPage.Shapes.IndexOf(this);
            if (index < 1) return;
            ContainingPage.Shapes.RemoveAt(index);
            ContainingPage.Shapes.Insert(index - 1, this);
        }
    }

    public class Cell
    {
        internal Cell(Shape shape)
        {
            Shape = shape;
        }

        public Shape Shape { get; }
        /// <summary>
        /// Setting a formula here leaves ResultIU unchanged, whereas Visio evaluates the formula
        /// and updates the result.
        /// </summary>
        public string FormulaU { get; set; }
        public double ResultIU { get; private set; }
        // The stand-in's own: the cell that this one is glued to.
        public Cell GluedTo { get; private set; }

        public double ResultIUForce
        {
            set { ResultIU = value; }
        }

        /// <summary>
        /// Glue here only records the target cell and moves nothing, whereas Visio also moves the
        /// connector's end onto the target.
        /// </summary>
        public void GlueTo(Cell CellObject)
        {
            GluedTo = CellObject;
        }
    }

    public class Characters
    {
        // Nothing is drawn here, so a character size changes nothing.
        public void set_CharProps(short CellIndex, short Value)
        {
        }
    }
}
