// Stand-in for the paid Aspose.Diagram library (not served here): the cells, values and
// small types that BrimeMex calls. Written from BrimeMex's calls, not from Aspose's code.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Aspose.Diagram
{
    /// <summary>A ShapeSheet cell: a view of one entry of its sheet's cells, kept as invariant text.</summary>
    public class Cell<T>
    {
        readonly Dictionary<string, string> _cells;
        readonly string _name;

        internal Cell(Dictionary<string, string> cells, string name)
        {
            _cells = cells;
            _name = name;
        }

        public T Value
        {
            get
            {
                if (!_cells.TryGetValue(_name, out var text)) return default(T);
                return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            set { _cells[_name] = typeof(T).IsEnum ? Convert.ToInt32(value).ToString() : Convert.ToString(value, CultureInfo.InvariantCulture); }
        }
    }

    public enum LoadFileFormat { VSD }

    public enum SaveFileFormat { VDX, PDF }

    public enum MeasureConst { kDocumentMeasureUnits }

    public enum DrawingSizeTypeValue { FitPageDrawingContents = 1 }

    public enum ConFixedCodeValue { RerouteOnCrossover = 3 }

    public enum ConnectorsTypeValue { StraightLines = 1 }

    public enum StyleValue { Undefined = 0 }

    public class ColorValue
    {
        public ColorValue(string color, MeasureConst unit) { }
    }

    /// <summary>Aspose's licence loader. No licence can be had here: it always refuses.</summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException($"Licence '{licenseName}' refused: this replacement of Aspose.Diagram holds no licence.");
        }
    }
}

namespace Aspose.Diagram.AutoLayout
{
    public class LayoutOptions
    {
        public float SpaceShapes { get; set; }
        public bool EnlargePage { get; set; }
    }
}

namespace Aspose.Diagram.Manipulation
{
    public enum ConnectionPointPlace { Left, Right, Top }
}
