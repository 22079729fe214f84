/*
 * Draws the sample plan through the diagram service into a temporary file and reads the result
 * back. A VDX file is parsed as Visio 2003 XML to check where each node's shape sits, which
 * figures its sub-shapes show, and how connectors are glued and styled. A PDF file is checked for
 * the node names. The tests also check the colour taken from a state icon, and that the licensed
 * export fails here.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex;
using Xunit;

namespace BrimeMex.Tests
{
    public class NetworkPlanDiagramTests
    {
        /// <summary>
        /// The Visio 2003 XML namespace; every element name looked up in a VDX file must carry it.
        /// </summary>
        static readonly XNamespace Visio = "http://schemas.microsoft.com/visio/2003/core";

        /// <summary>What VisioDiagramService.ExportToVisio does behind the licence: rows, then the drawing.</summary>
        internal static NetworkPlan DrawnPlan(string extension, bool showDates, out string file, Action<NetworkPlan> change = null)
        {
            var plan = NetworkCalculationTests.SamplePlan();
            change?.Invoke(plan);
            plan.Cluster = new NetworkClusterCalculationService().GenerateClusterWithNetworkPlan(plan);
            // A fresh GUID name in the temp folder keeps tests from writing to the same file.
            file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            new NetworkPlanDiagramService().GenerateNetworkPlanDiagram(plan, file, showDates);
            return plan;
        }

        /// <summary>
        /// Gives null when the section or the cell element is absent, through the null-conditional
        /// and the string cast.
        /// </summary>
        static string Cell(XElement shape, string section, string cell) => (string)shape.Element(Visio + section)?.Element(Visio + cell);

        static string Text(XElement shape) => (string)shape.Element(Visio + "Text");

        /// <summary>
        /// Single throws unless exactly one sub-shape at any depth has that Name, so each name must
        /// be unique within a node shape.
        /// </summary>
        static string Text(XElement shape, string subShapeName) => Text(shape.Descendants(Visio + "Shape").Single(s => (string)s.Attribute("Name") == subShapeName));

        [Fact]
        public void DrawsThePlanAsVdx()
        {
            var plan = DrawnPlan(".vdx", true, out var file);

            var page = XDocument.Load(file).Descendants(Visio + "Page").Single();
            Assert.Equal(new[] { "13", "21" }, new[] { "PageWidth", "PageHeight" }.Select(cell => (string)page.Descendants(Visio + cell).Single()));
            var shapes = page.Element(Visio + "Shapes").Elements(Visio + "Shape").ToList();
            // Node shapes are told apart from connectors and other shapes by an Idx sub-shape, and
            // are matched to their node by that sub-shape's text.
            var nodeShapes = shapes.Where(s => s.Descendants().Any(c => (string)c.Attribute("Name") == "Idx"))
                .ToDictionary(s => (string)s.Attribute("ID"), s => plan.Nodes.Single(n => n.Idx.ToString() == Text(s, "Idx")));
            Assert.Equal(plan.Nodes.Count(), nodeShapes.Count);
            foreach (var shape in shapes.Where(s => nodeShapes.ContainsKey((string)s.Attribute("ID"))))
            {
                var node = nodeShapes[(string)shape.Attribute("ID")];
                var row = plan.Cluster.FindIndex(r => r.Contains(node));
                // Shapes sit on a 4-unit grid from the top left. Across, the pin is the column
                // index times 4 plus 2; down, it is 21 minus the row times 4 minus 2. D, in row 1
                // and column 2, pins at (10, 15).
                Assert.Equal(new[] { plan.Cluster[row].IndexOf(node) * 4 + 2.0, 21 - row * 4 - 2.0 }, new[] { "PinX", "PinY" }.Select(cell => double.Parse(Cell(shape, "XForm", cell))));
                var figures = new object[] { node.Duration, node.Name, node.EarliestStart, node.TotalBuffer, node.EarliestFinish, node.LatestStart, node.FreeBuffer, node.LatestFinish };
                Assert.Equal(figures.Select(f => f.ToString()), new[] { "Duration", "ActivityName", "EarliestStart", "TotalBuffer", "EarliestFinish", "LatestStart", "FreeBuffer", "LatestFinish" }.Select(name => Text(shape, name)));
                // The second sub-shape of a node holds its start and end dates, which showDates
                // true puts in; the date format follows the current culture.
                var sideBox = shape.Element(Visio + "Shapes").Elements().ElementAt(1);
                Assert.Equal($"Start: {node.EarliestStartAsDate.ToShortDateString()}\nEnd: {node.EarliestFinishAsDate.ToShortDateString()}", Text(sideBox));
            }

            // each connector glued from its source to its target; critical ones dashed and heavier, delays as text
            var connects = page.Descendants(Visio + "Connect").ToList();
            // Finds the one Connect whose FromSheet is this connector and whose FromCell is the
            // given end, BeginX or EndX, and names the node that its ToSheet points at.
            string Glued(XElement connector, string end) => nodeShapes[(string)connects.Single(c => (string)c.Attribute("FromSheet") == (string)connector.Attribute("ID") && (string)c.Attribute("FromCell") == end).Attribute("ToSheet")].Name;
            // Each connector becomes its source and target names, then "!" for pattern 2 with
            // weight 0.025, then its text. CD's delay 1 shows without "!", and EF, which has no
            // text, adds nothing.
            var connectors = shapes.Where(s => s.Element(Visio + "XForm1D") != null).Select(s => Glued(s, "BeginX") + Glued(s, "EndX")
                + (Cell(s, "Line", "LinePattern") == "2" && Cell(s, "Line", "LineWeight") == "0.025" ? "!" : "") + Text(s));
            Assert.Equal(new[] { "AB!", "AC!", "BD!", "CD1", "AE!1", "EF" }, connectors);
            // Some shape on the page must carry the text "Earliest start" at any depth.
            Assert.Contains(shapes, s => s.Descendants(Visio + "Text").Any(t => (string)t == "Earliest start"));
        }

        [Fact]
        public void DrawsThePlanAsPdf()
        {
            var plan = DrawnPlan(".pdf", false, out var file);

            var pdf = File.ReadAllText(file);
            Assert.StartsWith("%PDF-", pdf);
            // Tj is PDF's show-text operator, so each node name must appear as a literal string
            // drawn on the page.
            Assert.All(plan.Nodes, node => Assert.Contains($"({node.Name}) Tj", pdf));
        }

        [Fact]
        public void ColoursTheNameCellByTheStateIcon()
        {
            byte[] icon;
            using (var bitmap = new Bitmap(4, 4))
            using (var stream = new MemoryStream())
            {
                // Nine green pixels, four blue and three transparent: green is the most frequent
                // colour, so it is expected to be dominant.
                for (int i = 0; i < 16; i++)
                    bitmap.SetPixel(i % 4, i / 4, i < 9 ? Color.FromArgb(255, 32, 160, 64) : i < 13 ? Color.FromArgb(255, 0, 0, 255) : Color.Transparent);
                bitmap.Save(stream, ImageFormat.Png);
                icon = stream.ToArray();
            }
            var service = new NetworkPlanDiagramService();

            Assert.Equal(Color.FromArgb(255, 32, 160, 64).ToArgb(), service.GetDominantColor(icon).ToArgb());
            // The same colour in three notations: 32, 160 and 64 are 20, A0 and 40 in hex, and ff
            // is full alpha.
            Assert.Equal("#20A040", service.GetIconColorAsHex(icon));
            Assert.Equal("RGB(32,160,64)", service.GetIconColorAsRGB(icon));
            Assert.Equal("ff20a040", service.GetIconColorAsARGB(icon));

            // Only the first node, A, gets the icon, so only A's name cell is filled; B's has no
            // fill cell at all.
            DrawnPlan(".vdx", false, out var file, plan => plan.Nodes.First().ActivityCurrentStateIcon = icon);
            var names = XDocument.Load(file).Descendants(Visio + "Shape").Where(s => (string)s.Attribute("Name") == "ActivityName").ToList();
            Assert.Equal("#20A040", Cell(names.Single(s => Text(s) == "A"), "Fill", "FillForegnd"));
            Assert.Null(Cell(names.Single(s => Text(s) == "B"), "Fill", "FillForegnd"));
        }

        [Fact]
        public void ExportRefusesWithoutTheAsposeLicence()
        {
            // The licence is refused in a static initializer reached by the export, so the refusal
            // surfaces wrapped in a TypeInitializationException.
            var error = Assert.Throws<TypeInitializationException>(() => VisioDiagramService.ExportToVisio(NetworkCalculationTests.SamplePlan(), Path.GetTempFileName() + ".vdx"));
            Assert.IsType<InvalidOperationException>(error.InnerException);
        }
    }
}
