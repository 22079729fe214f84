// Stand-in for the paid Aspose.Diagram library (not served here): reads and writes Visio's XML
// drawing format (VDX), the one format that this replacement reads. Written from Visio's file
// format, not from Aspose's code.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Aspose.Diagram
{
    internal static class Vdx
    {
        static readonly XNamespace Ns = "http://schemas.microsoft.com/visio/2003/core";

        internal static void Read(Diagram diagram, XDocument document)
        {
            foreach (var master in document.Root.Descendants(Ns + "Master"))
            {
                diagram.Masters.Add(new Master { ID = (string)master.Attribute("ID"), Name = (string)master.Attribute("NameU"), Shape = ReadShape(master.Element(Ns + "Shapes").Element(Ns + "Shape")) });
            }

            foreach (var element in document.Root.Element(Ns + "Pages").Elements(Ns + "Page"))
            {
                var page = new Page { ID = (int)element.Attribute("ID"), Name = (string)element.Attribute("NameU") };
                ReadCells(element.Element(Ns + "PageSheet").Elements(), page.PageSheet.Cells);
                page.Shapes.AddRange(element.Elements(Ns + "Shapes").Elements(Ns + "Shape").Select(ReadShape));
                page.Connects.AddRange(element.Elements(Ns + "Connects").Elements().Select(c => ((long)c.Attribute("FromSheet"), (string)c.Attribute("FromCell"), (long)c.Attribute("ToSheet"), (string)c.Attribute("ToCell"))));
                diagram.Pages.Add(page);
            }
        }

        static Shape ReadShape(XElement element)
        {
            var shape = new Shape { ID = (long)element.Attribute("ID"), Name = (string)element.Attribute("Name"), Master = (string)element.Attribute("Master") };
            foreach (var section in element.Elements())
            {
                switch (section.Name.LocalName)
                {
                    case "Shapes":
                        shape.Shapes.AddRange(section.Elements(Ns + "Shape").Select(ReadShape));
                        break;
                    case "Text":
                        shape.Text.Value.AddRange(section.Nodes().Select(node => node is XElement cp ? new Cp((int)cp.Attribute("IX")) : (TextPart)new Txt(((XText)node).Value)));
                        break;
                    case "Char":
                        var format = new Char { IX = (int)section.Attribute("IX") };
                        foreach (var cell in section.Elements()) format.Cells[cell.Name.LocalName] = cell.Value;
                        shape.Chars.Add(format);
                        break;
                    default:
                        ReadCells(new[] { section }, shape.Cells);
                        break;
                }
            }
            return shape;
        }

        /// <summary>Reads the sections into cells named "Section/Cell".</summary>
        static void ReadCells(IEnumerable<XElement> sections, Dictionary<string, string> cells)
        {
            // Each child of a section becomes one cell, so a section whose children are rows, such
            // as Geometry, keeps only each row's joined text, unlike Aspose, which reads the cells
            // of every row.
            foreach (var cell in sections.Elements())
                cells[cell.Parent.Name.LocalName + "/" + cell.Name.LocalName] = cell.Value;
        }

        internal static XDocument Write(Diagram diagram)
        {
            // Only masters and pages are written, with no style sheets, font table or document
            // settings, unlike Aspose, which saves the whole document.
            return new XDocument(new XElement(Ns + "VisioDocument",
                new XElement(Ns + "Masters", diagram.Masters.Select(master => new XElement(Ns + "Master",
                    new XAttribute("ID", master.ID), new XAttribute("NameU", master.Name), new XElement(Ns + "Shapes", WriteShape(master.Shape))))),
                new XElement(Ns + "Pages", diagram.Pages.Select(page => new XElement(Ns + "Page",
                    new XAttribute("ID", page.ID), new XAttribute("NameU", page.Name),
                    new XElement(Ns + "PageSheet", WriteCells(page.PageSheet.Cells)),
                    new XElement(Ns + "Shapes", page.Shapes.Select(WriteShape)),
                    new XElement(Ns + "Connects", page.Connects.Select(c => new XElement(Ns + "Connect",
                        new XAttribute("FromSheet", c.Connector), new XAttribute("FromCell", c.End), new XAttribute("ToSheet", c.Shape), new XAttribute("ToCell", c.Side)))))))));
        }

        static XElement WriteShape(Shape shape)
        {
            return new XElement(Ns + "Shape",
                new XAttribute("ID", shape.ID),
                new XAttribute("Type", shape.Shapes.Any() ? "Group" : "Shape"),
                shape.Name == null ? null : new XAttribute("Name", shape.Name),
                shape.Master == null ? null : new XAttribute("Master", shape.Master),
                WriteCells(shape.Cells),
                shape.Chars.Select(format => new XElement(Ns + "Char", new XAttribute("IX", format.IX), format.Cells.Select(cell => new XElement(Ns + cell.Key, cell.Value)))),
                shape.Text.Value.Any() ? new XElement(Ns + "Text", shape.Text.Value.Select(part => part is Cp cp ? new XElement(Ns + "cp", new XAttribute("IX", cp.IX)) : (object)((Txt)part).Value)) : null,
                shape.Shapes.Any() ? new XElement(Ns + "Shapes", shape.Shapes.Select(WriteShape)) : null);
        }

        static IEnumerable<XElement> WriteCells(Dictionary<string, string> cells)
        {
            return cells.GroupBy(cell => cell.Key.Split('/')[0]).Select(section =>
                new XElement(Ns + section.Key, section.Select(cell => new XElement(Ns + cell.Key.Split('/')[1], cell.Value))));
        }
    }
}
