// Stand-in for the paid Aspose.Diagram library (not served here): shapes, their sections and text,
// each section a view of the shape's cells. Written from BrimeMex's calls, not from Aspose's code.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Aspose.Diagram
{
    public class Shape
    {
        /// <summary>Cells by "Section/Cell", as in the ShapeSheet (XForm/PinX, Line/LinePattern, ...).</summary>
        internal Dictionary<string, string> Cells { get; } = new Dictionary<string, string>();

        public Shape()
        {
            Line = new Line(Cells);
            Fill = new Fill(Cells);
            Layout = new Layout(Cells);
        }

        internal long ID { get; set; }
        internal string Master { get; set; }
        public string Name { get; set; }
        public ShapeCollection Shapes { get; } = new ShapeCollection();
        public Text Text { get; } = new Text();
        public List<Char> Chars { get; } = new List<Char>();
        public Line Line { get; }
        public Fill Fill { get; }
        public Layout Layout { get; }

        internal double this[string cell]
        {
            get => Cells.TryGetValue(cell, out var text) ? double.Parse(text, CultureInfo.InvariantCulture) : 0;
            set => Cells[cell] = value.ToString(CultureInfo.InvariantCulture);
        }

        internal bool IsConnector => Cells.ContainsKey("XForm1D/BeginX");

        public void SetConnectorsType(ConnectorsTypeValue type)
        {
            Cells["Layout/ConLineRouteExt"] = ((int)type).ToString();
        }

        /// <summary>Takes the master's cells, text and sub-shapes where this shape has none of its own.</summary>
        internal void Inherit(Shape master)
        {
            foreach (var cell in master.Cells.Where(cell => !Cells.ContainsKey(cell.Key)).ToList())
                Cells[cell.Key] = cell.Value;
            if (Text.Value.Count == 0) Text.Value.AddRange(master.Text.Value);
            if (Chars.Count == 0) Chars.AddRange(master.Chars.Select(c => c.Clone()));
            if (Shapes.Count == 0) Shapes.AddRange(master.Shapes.Select(s => s.Clone()));
        }

        internal Shape Clone()
        {
            var copy = new Shape { Name = Name, Master = Master };
            copy.Inherit(this);
            return copy;
        }

        /// <summary>Stretches the sub-shapes with their group.</summary>
        internal void ScaleContent(double scaleX, double scaleY)
        {
            foreach (var shape in Shapes)
            {
                shape["XForm/PinX"] *= scaleX;
                shape["XForm/Width"] *= scaleX;
                shape["XForm/PinY"] *= scaleY;
                shape["XForm/Height"] *= scaleY;
                shape.ScaleContent(scaleX, scaleY);
            }
        }

        internal IEnumerable<Shape> WithSubShapes() => new[] { this }.Concat(Shapes.SelectMany(s => s.WithSubShapes()));
    }

    public class ShapeCollection : List<Shape>
    {
        public Shape GetShape(long id) => Find(shape => shape.ID == id);
    }

    public class Line
    {
        internal Line(Dictionary<string, string> cells)
        {
            LinePattern = new Cell<int>(cells, "Line/LinePattern");
            LineWeight = new Cell<double>(cells, "Line/LineWeight");
        }

        public Cell<int> LinePattern { get; }
        public Cell<double> LineWeight { get; }
    }

    public class Fill
    {
        internal Fill(Dictionary<string, string> cells)
        {
            FillForegnd = new Cell<string>(cells, "Fill/FillForegnd");
            FillForegndTrans = new Cell<double>(cells, "Fill/FillForegndTrans");
            FillBkgnd = new Cell<string>(cells, "Fill/FillBkgnd");
            FillBkgndTrans = new Cell<double>(cells, "Fill/FillBkgndTrans");
        }

        public Cell<string> FillForegnd { get; }
        public Cell<double> FillForegndTrans { get; }
        public Cell<string> FillBkgnd { get; }
        public Cell<double> FillBkgndTrans { get; }
    }

    public class Layout
    {
        internal Layout(Dictionary<string, string> cells)
        {
            ConFixedCode = new Cell<ConFixedCodeValue>(cells, "Layout/ConFixedCode");
        }

        public Cell<ConFixedCodeValue> ConFixedCode { get; }
    }

    /// <summary>A character format row: from IX on, the text takes this size (inches) and style.</summary>
    public class Char
    {
        internal Dictionary<string, string> Cells { get; } = new Dictionary<string, string>();

        public Char()
        {
            Size = new Cell<double>(Cells, "Size");
            Style = new Cell<StyleValue>(Cells, "Style");
        }

        public int IX { get; set; }
        public Cell<double> Size { get; }
        public Cell<StyleValue> Style { get; }

        internal Char Clone()
        {
            var copy = new Char { IX = IX };
            foreach (var cell in Cells) copy.Cells[cell.Key] = cell.Value;
            return copy;
        }
    }

    public class Text
    {
        public TextValue Value { get; } = new TextValue();
    }

    /// <summary>A shape's text: runs of text, each run after the character format mark (Cp) that it takes.</summary>
    public class TextValue : List<TextPart>
    {
        public void SetWholeText(string text)
        {
            Clear();
            Add(new Txt(text));
        }

        internal string PlainText => string.Concat(this.OfType<Txt>().Select(txt => txt.Value));
    }

    public abstract class TextPart { }

    public class Cp : TextPart
    {
        public Cp(int index) { IX = index; }

        internal int IX { get; }
    }

    public class Txt : TextPart
    {
        public Txt(string text) { Value = text; }

        internal string Value { get; }
    }
}
