// Stand-in for the paid Aspose.Diagram library (not served here): a Visio document of masters and
// pages, read from and saved to Visio's XML drawing format (VDX). Written from BrimeMex's calls,
// not from Aspose's code. Layout stands in for Aspose's auto-layout engine: see there.
using Aspose.Diagram.AutoLayout;
using Aspose.Diagram.Manipulation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Aspose.Diagram
{
    public class Diagram
    {
        internal List<Master> Masters { get; } = new List<Master>();
        public List<Page> Pages { get; } = new List<Page>();

        /// <summary>Reads a Visio XML drawing, whatever format it is said to be: no binary reader stands in here.</summary>
        public Diagram(Stream stream, LoadFileFormat format)
        {
            Vdx.Read(this, XDocument.Load(stream));
        }

        /// <summary>
        /// Stands in for Aspose's auto-layout engine: it moves no shape; with EnlargePage
        /// it grows each page to hold all of its shapes.
        /// </summary>
        public void Layout(LayoutOptions options)
        {
            if (!options.EnlargePage) return;
            foreach (var page in Pages.Where(page => page.Shapes.Any()))
            {
                var props = page.PageSheet.PageProps;
                props.PageWidth.Value = Math.Max(props.PageWidth.Value, page.Shapes.Max(s => s.IsConnector
                    ? Math.Max(s["XForm1D/BeginX"], s["XForm1D/EndX"]) : s["XForm/PinX"] + s["XForm/Width"] / 2));
                props.PageHeight.Value = Math.Max(props.PageHeight.Value, page.Shapes.Max(s => s.IsConnector
                    ? Math.Max(s["XForm1D/BeginY"], s["XForm1D/EndY"]) : s["XForm/PinY"] + s["XForm/Height"] / 2));
            }
        }

        /// <summary>Puts a copy of the master, its sub-shapes stretched to the size, on the page at the pin.</summary>
        public long AddShape(double pinX, double pinY, double width, double height, string masterName, int pageIndex)
        {
            var master = GetMaster(masterName);
            var shape = master.Shape.Clone();
            shape.ScaleContent(width / master.Shape["XForm/Width"], height / master.Shape["XForm/Height"]);
            shape["XForm/PinX"] = pinX;
            shape["XForm/PinY"] = pinY;
            shape["XForm/Width"] = width;
            shape["XForm/Height"] = height;
            return Pages[pageIndex].Add(shape, master);
        }

        /// <summary>Puts the shape itself on the page of that ID, as an instance of the master.</summary>
        public long AddShape(Shape shape, string masterName, int pageId)
        {
            var master = GetMaster(masterName);
            shape.Inherit(master.Shape);
            return Pages.First(page => page.ID == pageId).Add(shape, master);
        }

        /// <summary>
        /// Any format but PDF is written as VDX in this stub, whatever the file name; Aspose writes
        /// the format that is asked for.
        /// </summary>
        public void Save(string fileName, SaveFileFormat format)
        {
            if (format == SaveFileFormat.PDF) Pdf.Write(this, fileName);
            else Vdx.Write(this).Save(fileName);
        }

        Master GetMaster(string name)
        {
            return Masters.FirstOrDefault(master => master.Name == name)
                ?? throw new ArgumentException($"The diagram has no master named '{name}'.", nameof(name));
        }
    }

    /// <summary>A master: the shape that each of its instances copies.</summary>
    internal class Master
    {
        internal string ID { get; set; }
        internal string Name { get; set; }
        internal Shape Shape { get; set; }
    }

    public class Page
    {
        public int ID { get; internal set; }
        internal string Name { get; set; }
        public PageSheet PageSheet { get; } = new PageSheet();
        public ShapeCollection Shapes { get; } = new ShapeCollection();

        /// <summary>Glues: the connector's end (BeginX or EndX) to the named side of a shape.</summary>
        internal List<(long Connector, string End, long Shape, string Side)> Connects { get; } = new List<(long, string, long, string)>();

        internal long Add(Shape shape, Master master)
        {
            shape.Master = master.ID;
            var nextId = Shapes.SelectMany(s => s.WithSubShapes()).Select(s => s.ID).DefaultIfEmpty().Max() + 1;
            foreach (var part in shape.WithSubShapes()) part.ID = nextId++;
            Shapes.Add(shape);
            return shape.ID;
        }

        /// <summary>Glues the connector's begin to a side of the first shape and its end to a side of the second.</summary>
        public void ConnectShapesViaConnector(long fromShapeId, ConnectionPointPlace fromPlace, long toShapeId, ConnectionPointPlace toPlace, long connectorId)
        {
            var connector = Shapes.GetShape(connectorId);
            Glue(connector, "Begin", Shapes.GetShape(fromShapeId), fromPlace);
            Glue(connector, "End", Shapes.GetShape(toShapeId), toPlace);
        }

        void Glue(Shape connector, string end, Shape shape, ConnectionPointPlace place)
        {
            double x = shape["XForm/PinX"], y = shape["XForm/PinY"], halfWidth = shape["XForm/Width"] / 2;
            connector["XForm1D/" + end + "X"] = place == ConnectionPointPlace.Left ? x - halfWidth : place == ConnectionPointPlace.Right ? x + halfWidth : x;
            connector["XForm1D/" + end + "Y"] = place == ConnectionPointPlace.Top ? y + shape["XForm/Height"] / 2 : y;
            Connects.Add((connector.ID, end + "X", shape.ID, place.ToString()));
        }
    }

    public class PageSheet
    {
        internal Dictionary<string, string> Cells { get; } = new Dictionary<string, string>();

        public PageSheet()
        {
            PageProps = new PageProps(Cells);
            PageProps.PageWidth.Value = 8.5;
            PageProps.PageHeight.Value = 11;
        }

        public PageProps PageProps { get; }
    }

    public class PageProps
    {
        internal PageProps(Dictionary<string, string> cells)
        {
            PageWidth = new Cell<double>(cells, "PageProps/PageWidth");
            PageHeight = new Cell<double>(cells, "PageProps/PageHeight");
            DrawingSizeType = new Cell<DrawingSizeTypeValue>(cells, "PageProps/DrawingSizeType");
        }

        public Cell<double> PageWidth { get; }
        public Cell<double> PageHeight { get; }
        public Cell<DrawingSizeTypeValue> DrawingSizeType { get; }
    }
}
