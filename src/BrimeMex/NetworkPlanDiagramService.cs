/*
 * Renders a NetworkPlan as a Visio diagram and saves it as VDX or PDF. GenerateNetworkPlanDiagram
 * loads an embedded template and sizes the first page from the plan's Cluster rows. It then adds
 * one connector shape per edge and one node shape per node, each node placed by its row and
 * column. Last, it attaches each connector between its two node shapes, choosing connection points
 * from their relative rows. The plan is held in _currentNetworkPlan for one call, and every helper
 * reads it from there. The public icon-colour methods reduce an image to its most frequent visible
 * pixel colour, which tints a node's title box.
 */
using Aspose.Diagram;
using Aspose.Diagram.AutoLayout;
using Aspose.Diagram.Manipulation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex
{
    public class NetworkPlanDiagramService
    {
        #region Constants

        private const int ROOT_PAGE_INDEX = 0;

        private const string NODE_TEMPLATE_NAME = "ProcessMasterTemplate.vss";
        private const string EDGE_TEMPLATE_NAME = "EdgeTemplate.vss";
        private const string DIAGRAM_TEMPLATE_NAME = "DiagramTemplate.vsd";

        private const string LEGEND_SHAPE_NAME = "LegendTemplate";
        private const string NODE_SHAPE_NAME = "ProcessMasterTemplateWithSideBox";
        private const string EDGE_SHAPE_NAME = "EdgeTemplate";

        private const int PAGE_INDEX = 0;

        /// <summary>
        /// Shapes are 2 by 2, and node pins are spaced by multiplier times size, so neighbouring
        /// pins are 4 apart on each axis; the border distances offset the first column and row.
        /// </summary>
        private const double SHAPE_HEIGHT = 2.0;
        private const double SHAPE_WIDTH = 2.0;
        private const double PAGE_BORDER_DISTANCE_X = 2.0;
        private const double PAGE_BORDER_DISTANCE_Y = 2.0;

        private const double SHAPE_X_SPACE_MULTIPLIER = 2.0;
        private const double SHAPE_Y_SPACE_MULTIPLIER = 2.0;

        private const double PAGE_MIN_HEIGHT = 8.0;
        private const double PAGE_MIN_WIDTH = 11.0;

        ColorValue CriticalColorValue = new ColorValue("#dd4b39", MeasureConst.kDocumentMeasureUnits);

        #endregion Constants


        /// <summary>
        /// Set at the start of each GenerateNetworkPlanDiagram call and read by every placement and
        /// routing helper, so those helpers give meaningful results only after that assignment.
        /// </summary>
        private NetworkPlan _currentNetworkPlan;

        /// <summary>
        /// Order matters here: page height must be set before nodes are placed, because node Y
        /// positions are measured down from it, and both id dictionaries must exist before
        /// ConnectAllNodes. Returns the diagram after SaveDiagram has run.
        /// </summary>
        public Diagram GenerateNetworkPlanDiagram(NetworkPlan networkPlan, string fileNameWithPath, bool showDates = false)
        {
            _currentNetworkPlan = networkPlan;
            Diagram diagram = CreateDiagramWithMaster();
            SetDiagramLayoutOptions(ref diagram);

            Page rootPage = diagram.Pages[ROOT_PAGE_INDEX];
            SetPageLayoutOptions(ref rootPage);

            Dictionary<NetworkEdge, long> networkEdgeIdDictionary = PlaceAllEdgesOnDiagram(diagram, rootPage);
            Dictionary<NetworkNode, long> networkNodeIdDictionary = PlaceAllNodesOnDiagram(diagram, showDates);

            ConnectAllNodes(rootPage, networkNodeIdDictionary, networkEdgeIdDictionary);
            // Adds the legend master shape last, with its pin at (2, 2) and a size of 2 by 2, on
            // the first page.
            diagram.AddShape(SHAPE_WIDTH, SHAPE_HEIGHT, SHAPE_WIDTH, SHAPE_HEIGHT, LEGEND_SHAPE_NAME, ROOT_PAGE_INDEX);

            SaveDiagram(diagram, fileNameWithPath);

            return diagram;
        }

        private Diagram CreateDiagramWithMaster()
        {
            Diagram diagram;

            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string projectNameWithNamespace = "Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex.Templates.";
            
            // Reads DiagramTemplate.vsd, embedded under the Templates resource folder; shapes are
            // later added by the master names in LEGEND_SHAPE_NAME, NODE_SHAPE_NAME and
            // EDGE_SHAPE_NAME, so this template must supply them.
            using (Stream stream = executingAssembly.GetManifestResourceStream(projectNameWithNamespace + DIAGRAM_TEMPLATE_NAME))
            {
                diagram = new Diagram(stream, LoadFileFormat.VSD);
                stream.Close();
            }
            
            return diagram;
        }

        private void SetDiagramLayoutOptions(ref Diagram diagram)
        {
            LayoutOptions diagramLayoutOptions = new LayoutOptions();
            diagramLayoutOptions.SpaceShapes = 1.0f;
            diagramLayoutOptions.EnlargePage = true;
            // Runs automatic layout with 1.0 spacing and page enlargement on the diagram as loaded
            // from the template, before any plan shapes exist.
            diagram.Layout(diagramLayoutOptions);
        }     

        private void SetPageLayoutOptions(ref Page page)
        {
            // The page is set to fit its drawing contents; the explicit height and width below
            // apply only when the plan has at least one Cluster row.
            page.PageSheet.PageProps.DrawingSizeType.Value = DrawingSizeTypeValue.FitPageDrawingContents;

            if (_currentNetworkPlan.Cluster.Any())
            {
                // Height is rows times 4 plus 5, and width is the first row's node count times 4
                // plus 1, each raised to at least 8 and 11. Example: one row of two nodes gives
                // height 9 and width 9, widened to 11; three rows with four nodes in the first
                // give 17 by 17. Only the first row's length counts for width.
                page.PageSheet.PageProps.PageHeight.Value = _currentNetworkPlan.Cluster.Count * SHAPE_Y_SPACE_MULTIPLIER * SHAPE_HEIGHT + PAGE_BORDER_DISTANCE_Y + SHAPE_Y_SPACE_MULTIPLIER + 1;
                page.PageSheet.PageProps.PageWidth.Value = _currentNetworkPlan.Cluster.FirstOrDefault().Count * SHAPE_X_SPACE_MULTIPLIER * SHAPE_WIDTH + 1;
                page.PageSheet.PageProps.PageHeight.Value = Math.Max(page.PageSheet.PageProps.PageHeight.Value, PAGE_MIN_HEIGHT);
                page.PageSheet.PageProps.PageWidth.Value = Math.Max(page.PageSheet.PageProps.PageWidth.Value, PAGE_MIN_WIDTH);
            }
        }

        private Dictionary<NetworkEdge, long> PlaceAllEdgesOnDiagram(Diagram diagram, Page rootPage)
        {
            Dictionary<NetworkEdge, long> networkEdgeIdDictionary = new Dictionary<NetworkEdge, long>();

            // Each edge gets its own connector shape before any node exists; Add throws if the
            // same edge object appears twice in Edges.
            foreach (var edge in _currentNetworkPlan.Edges)
            {
                long edgeId = AddConnectorShapeToDiagram(diagram, rootPage, edge);
                networkEdgeIdDictionary.Add(edge, edgeId);
            }

            return networkEdgeIdDictionary;
        }

        private Dictionary<NetworkNode, long> PlaceAllNodesOnDiagram(Diagram diagram, bool showDates)
        {
            Dictionary<NetworkNode, long> networkNodeIdDictionary = new Dictionary<NetworkNode, long>();

            // Nodes are placed after the page height is set, since
            // CalculateNodePositionWithCluster reads it; a node listed twice makes Add throw.
            foreach (var node in _currentNetworkPlan.Nodes)
            {
                long nodeId = CreateNetworkDiagramNodeShape(diagram, node, showDates);
                networkNodeIdDictionary.Add(node, nodeId);
            }

            return networkNodeIdDictionary;
        }

        private void ConnectAllNodes(Page rootPage, Dictionary<NetworkNode, long> networkNodeIdDictionary,
            Dictionary<NetworkEdge, long> networkEdgeIdDictionary)
        {
            foreach (var edge in _currentNetworkPlan.Edges)
            {
                // An edge is skipped if an end is null, an end is not among the placed nodes, or
                // it has no connector id; its connector shape then stays on the page unattached.
                if (edge.Source != null && edge.Target != null && networkNodeIdDictionary.ContainsKey(edge.Source) &&
                    networkNodeIdDictionary.ContainsKey(edge.Target) &&
                    networkEdgeIdDictionary.TryGetValue(edge, out var networkEdgeId))
                {
                    // By default the connector leaves the source from its right side and enters
                    // the target on its left, which fits a target directly to the right of the
                    // source in the same row.
                    var endingPlacement = ConnectionPointPlace.Right;
                    var beginingPlacement = ConnectionPointPlace.Left;

                    //if Source and Target are in the same row
                    if (_currentNetworkPlan.Cluster.Any(row => RowContainsEdge(row, edge.Source, edge.Target) &&
                                                               !EdgeConnectsNeighbour(row, edge.Source, edge.Target)))
                    {
                        // Same row but not adjacent, for example indices 0 and 2, or a target left
                        // of the source: both ends then attach at the top of their shapes.
                        endingPlacement = ConnectionPointPlace.Top;
                        beginingPlacement = ConnectionPointPlace.Top;
                    }

                    //if Source is in different row and Target is located higher than Source Node row
                    if (_currentNetworkPlan.Cluster.Any(row => !RowContainsEdge(row, edge.Source, edge.Target) &&
                                                               TargetNodeIsAbove(row, edge.Source, edge.Target)))
                    {
                        // Rows are compared by the index of the first row holding each node; a
                        // source in row 2 and a target in row 0 puts the target higher, so the
                        // target end attaches at its Top.
                        beginingPlacement = ConnectionPointPlace.Top;
                    }

                    //if Source is in different row and Target is located below Source Node row
                    if (_currentNetworkPlan.Cluster.Any(row => !RowContainsEdge(row, edge.Source, edge.Target) &&
                                                               TargetNodeIsBeneath(row, edge.Source, edge.Target)))
                    {
                        // A target in a lower row, say source in row 0 and target in row 1, makes
                        // the source end attach at its Top while the target keeps Left.
                        endingPlacement = ConnectionPointPlace.Top;
                    }

                    // endingPlacement is applied at the source shape and beginingPlacement at the
                    // target shape, matching the argument order of ConnectShapesViaConnector.
                    rootPage.ConnectShapesViaConnector(networkNodeIdDictionary[edge.Source], endingPlacement,
                        networkNodeIdDictionary[edge.Target], beginingPlacement, networkEdgeId);
                }
            }
        }

        /// <summary>
        /// Creates and adds Edgeshape to existing Diagram
        /// </summary>
        /// <param name="diagram">Current Diagram</param>
        /// <param name="currentPage">Current Page</param>
        /// <param name="edge">NetworkEdge</param>
        /// <returns>EdgeId of new Shape</returns>
        private long AddConnectorShapeToDiagram(Diagram diagram, Page currentPage, NetworkEdge edge)
        {
            // The connector is set to reroute on crossover and is labelled with DelayDuration only
            // when that is nonzero, so zero-delay edges stay unlabelled.
            Shape connectorShape = new Shape();
            connectorShape.Layout.ConFixedCode.Value = ConFixedCodeValue.RerouteOnCrossover;

            if (edge.DelayDuration != 0)
            {
                connectorShape.Text.Value.SetWholeText(edge.DelayDuration.ToString());
            }

            long edgeId = diagram.AddShape(connectorShape, EDGE_SHAPE_NAME, currentPage.ID);

            // Critical edges get line pattern 2 and line weight 0.025, set on this shape object
            // after it was added to the page.
            if (edge.IsCritical)
            {
                connectorShape.Line.LinePattern.Value = 2;
                connectorShape.Line.LineWeight.Value = 0.025;
            }

            connectorShape.SetConnectorsType(ConnectorsTypeValue.StraightLines);
            return edgeId;
        }

        /// <summary>
        ///  Creates and adds NodeShape to existing Diagram
        /// </summary>
        /// <param name="rootDiagram">Current Diagram</param>
        /// <param name="networkDiagramNode">NetworkNode with informations</param>
        /// <param name="showDates">Optional parameter to show or hide dates</param>
        /// <returns>Id of new Shape</returns>
        private long CreateNetworkDiagramNodeShape(Diagram rootDiagram, NetworkNode networkDiagramNode, bool showDates)
        {
            Page rootPage = rootDiagram.Pages[ROOT_PAGE_INDEX];

            NetworkNodePoint pin = CalculateNodePositionWithCluster(networkDiagramNode, rootPage);

            long shapeId = rootDiagram.AddShape(pin.Pinx, pin.Piny, SHAPE_WIDTH, SHAPE_HEIGHT, NODE_SHAPE_NAME, ROOT_PAGE_INDEX);
            Shape rootShape = rootPage.Shapes.GetShape(shapeId);
            rootShape.Layout.ConFixedCode.Value = ConFixedCodeValue.RerouteOnCrossover;

            // The shape is named with its own id as text; for example, id 17 becomes the name
            // "17".
            rootShape.Name = shapeId.ToString();

            // The master's first sub-shape holds the data cells, and each child is filled by its
            // position, so the master's child order must match the index map in
            // FillShapeWithDataByIndex.
            for (int i = 0; i < rootShape.Shapes[0].Shapes.Count; i++)
            {
                Shape currentShape = rootShape.Shapes[0].Shapes[i];
                FillShapeWithDataByIndex(i, currentShape, networkDiagramNode);
            }

            // The second sub-shape is the date box: earliest start and finish in the current
            // culture's short date format when showDates is set, otherwise it is emptied.
            if (showDates)
            {
                rootShape.Shapes[1].Text.Value.SetWholeText("Start: " + networkDiagramNode.EarliestStartAsDate.ToShortDateString() + Environment.NewLine + "End: " + networkDiagramNode.EarliestFinishAsDate.ToShortDateString());
            }
            else
            {
                rootShape.Shapes[1].Text.Value.SetWholeText("");
            }

            return shapeId;
        }

        /// <summary>
        /// Calculates position of Node within the Diagram based on the Cluster
        /// </summary>
        /// <param name="networkNode">NetworkNode to calculate</param>
        /// <param name="rootPage">Currnet Page</param>
        /// <returns>Position of Node on Diagram</returns>
        private NetworkNodePoint CalculateNodePositionWithCluster(NetworkNode networkNode, Page rootPage)
        {
            NetworkNodePoint pin = new NetworkNodePoint();

            // i counts rows from the top; a node found in several rows takes its position from the
            // last one, and a node found in none keeps the pin as constructed.
            int i = 0;
            foreach (var row in _currentNetworkPlan.Cluster)
            {
                if (row.Contains(networkNode))
                {
                    // Example: column 2 of row 1 on a page 17 high gives X = 2*2*2+2 = 10 and Y =
                    // 17 - (1*4+2) = 11, so row 0 sits 2 below the top edge and each further row 4
                    // lower.
                    pin.Pinx = row.IndexOf(networkNode) * SHAPE_X_SPACE_MULTIPLIER * SHAPE_WIDTH + PAGE_BORDER_DISTANCE_X;
                    pin.Piny = rootPage.PageSheet.PageProps.PageHeight.Value -
                        (i * SHAPE_Y_SPACE_MULTIPLIER * SHAPE_HEIGHT + PAGE_BORDER_DISTANCE_Y);
                }

                i++;
            }

            return pin;
        }

        private bool RowContainsEdge(List<NetworkNode> row, NetworkNode source, NetworkNode target)
        {
            // True only when a single row holds both nodes.
            return row.Contains(source) && row.Contains(target);
        }

        private bool EdgeConnectsNeighbour(List<NetworkNode> row, NetworkNode source, NetworkNode target)
        {
            // Neighbours means the target sits exactly one column right of the source; a target to
            // the left, or two columns away, gives false.
            return (row.IndexOf(target) - row.IndexOf(source)) == 1;
        }

        private bool TargetNodeIsAbove(List<NetworkNode> row, NetworkNode source, NetworkNode target)
        {
            // Compares the index of the first Cluster row holding the source with that of the
            // first row holding the target; a larger source index means the target is drawn
            // higher, since row 0 is placed nearest the top.
            return _currentNetworkPlan.Cluster.IndexOf(_currentNetworkPlan.Cluster.FirstOrDefault(sourcerow => sourcerow.Contains(source))) >
                   _currentNetworkPlan.Cluster.IndexOf(_currentNetworkPlan.Cluster.FirstOrDefault(targetrow => targetrow.Contains(target)));
        }

        private bool TargetNodeIsBeneath(List<NetworkNode> row, NetworkNode source, NetworkNode target)
        {
            // Mirror of TargetNodeIsAbove: a smaller source row index means the target's row is
            // drawn lower on the page.
            return _currentNetworkPlan.Cluster.IndexOf(_currentNetworkPlan.Cluster.FirstOrDefault(sourcerow => sourcerow.Contains(source))) <
                   _currentNetworkPlan.Cluster.IndexOf(_currentNetworkPlan.Cluster.FirstOrDefault(targetrow => targetrow.Contains(target)));
        }


        /// <summary>
        /// Add data to Node shape by layout index
        /// <para>The String of each subshape is mapped by the <paramref name="index"/>.</para>
        /// </summary>
        /// <remarks>
        /// <para>0: Border shape</para>
        /// <para>1: Node ID</para>
        /// <para>3: Duration of Node</para>
        /// <para>4: Node title</para>
        /// <para>5: Node earliest start</para>
        /// <para>6: Node total buffer</para>
        /// <para>7: Node earliest finish</para>
        /// <para>8: Node latest Start</para>
        /// <para>9: Node free buffer</para>
        /// <para>10: Node latest finish</para>
        /// <para>11: Border shape</para>
        /// </remarks>
        private void FillShapeWithDataByIndex(int index, Shape currentShape, NetworkNode currentNetworkDiagramNode)
        {
            // Index 2 and any index above 11 are left untouched; every other listed index renames
            // the child, and all but the two borders also receive the node value as text.
            switch (index)
            {
                case 0:
                    SetShapeName(currentShape, "Border");
                    break;
                case 1:
                    SetShapeText(currentShape, currentNetworkDiagramNode.Idx.ToString());
                    SetShapeName(currentShape, "Idx");
                    break;
                case 2:
                    break;
                case 3:
                    SetShapeText(currentShape, currentNetworkDiagramNode.Duration.ToString());
                    SetShapeName(currentShape, "Duration");
                    break;
                case 4:
                    SetShapeText(currentShape, currentNetworkDiagramNode.Name);
                    SetShapeName(currentShape, "ActivityName");

                    // When the node has an icon, the title box is tinted with the icon's most
                    // frequent visible colour, with both fill layers at 0.5 transparency; without
                    // an icon the template fill stays.
                    if (currentNetworkDiagramNode.ActivityCurrentStateIcon != null)
                    {
                        var iconColor = GetIconColorAsHex(currentNetworkDiagramNode.ActivityCurrentStateIcon);
                        currentShape.Fill.FillBkgnd.Value = iconColor;
                        currentShape.Fill.FillBkgndTrans.Value = 0.5;
                        currentShape.Fill.FillForegnd.Value = iconColor;
                        currentShape.Fill.FillForegndTrans.Value = 0.5;
                    }
                    break;
                case 5:
                    SetShapeText(currentShape, currentNetworkDiagramNode.EarliestStart.ToString());
                    SetShapeName(currentShape, "EarliestStart");
                    break;
                case 6:
                    SetShapeText(currentShape, currentNetworkDiagramNode.TotalBuffer.ToString());
                    SetShapeName(currentShape, "TotalBuffer");
                    break;
                case 7:
                    SetShapeText(currentShape, currentNetworkDiagramNode.EarliestFinish.ToString());
                    SetShapeName(currentShape, "EarliestFinish");
                    break;
                case 8:
                    SetShapeText(currentShape, currentNetworkDiagramNode.LatestStart.ToString());
                    SetShapeName(currentShape, "LatestStart");
                    break;
                case 9:
                    SetShapeText(currentShape, currentNetworkDiagramNode.FreeBuffer.ToString());
                    SetShapeName(currentShape, "FreeBuffer");
                    break;
                case 10:
                    SetShapeText(currentShape, currentNetworkDiagramNode.LatestFinish.ToString());
                    SetShapeName(currentShape, "LatestFinish");
                    break;
                case 11:
                    SetShapeName(currentShape, "Border");
                    break;
                default:
                    break;
            }
        }

        private bool IsProcessCritical(long totalBuffer)
        {
            return (totalBuffer == 0);
        }

        private void SetShapeText(Shape currentShape, string innerText)
        {
            // Null text is treated as empty. Text over 50 characters is rebuilt as a single
            // character run whose font size shrinks with length; shorter text is set directly.
            innerText = innerText ?? string.Empty;
            if (innerText.Length > 50)
            {
                currentShape.Text.Value.Clear();
                currentShape.Chars.Clear();

                // The Cp(0) marker ties the text to the character row with IX 0 created below, so
                // that row's size applies to the whole text.
                currentShape.Text.Value.Add(new Cp(0));
                currentShape.Text.Value.Add(new Txt(innerText));

                currentShape.Chars.Add(new Aspose.Diagram.Char());
                currentShape.Chars[0].IX = 0;

                // Size falls from 0.12 by 0.001 for every 4 extra characters and stops at 0.05:
                // 130 characters give 0.12 - 80/4000 = 0.10, and 330 or more give 0.05.
                var newSize = 0.12 - ((innerText.Length - 50) / 4000.0);
                currentShape.Chars[0].Size.Value = Math.Max(0.05, newSize);
                currentShape.Chars[0].Style.Value = StyleValue.Undefined;
            }
            else
            {
                currentShape.Text.Value.SetWholeText(innerText);
            }
        }

        private void SetShapeName(Shape currentShape, string shapeName)
        {
            currentShape.Name = shapeName;
        }

        /// <summary>
        /// Formats the dominant colour as decimal channels; a null icon yields RGB(255,255,255).
        /// </summary>
        public string GetIconColorAsRGB(byte[] icon)
        {
            Color dominantColor = GetDominantColor(icon);
            return String.Format("RGB({0},{1},{2})", dominantColor.R, dominantColor.G, dominantColor.B);
        }

        public string GetIconColorAsARGB(byte[] icon)
        {
            Color dominantColor = GetDominantColor(icon);
            // Color.Name gives the known name for a named colour, so a null icon returns White,
            // and an eight-digit hex ARGB string for colours read from pixels.
            return dominantColor.Name;
        }

        public string GetIconColorAsHex(byte[] icon)
        {
            Color dominantColor = GetDominantColor(icon);
            // Alpha is dropped and each channel becomes two uppercase hex digits; white, for
            // example, gives #FFFFFF.
            return $"#{dominantColor.R:X2}{dominantColor.G:X2}{dominantColor.B:X2}";
        }

        public Color GetDominantColor(byte[] imageBytes)
        {
            // A null image returns white without reading any pixels.
            if (imageBytes == null)
            {
                return Color.White;
            }
            Bitmap bitmap = GetImageFromBytes(imageBytes);

            Dictionary<Color, int> colorDict = new Dictionary<Color, int>();
            // Scans column by column and counts each pixel whose alpha is above zero by its exact
            // ARGB value, so near-identical shades are counted separately.
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Color pixelColor = bitmap.GetPixel(x, y);
                    if (pixelColor.A != 0)
                    {
                        if (colorDict.ContainsKey(pixelColor))
                        {
                            colorDict[pixelColor]++;
                        }
                        else
                        {
                            colorDict.Add(pixelColor, 1);
                        }
                    }
                }
            }

            // The most frequent colour wins; OrderByDescending is stable, so on a tie the colour
            // met first in the scan wins. With no visible pixels, the default Color is returned,
            // whose RGB channels are all 0.
            return colorDict.OrderByDescending(pair => pair.Value).FirstOrDefault().Key;

        }

        private Bitmap GetImageFromBytes(byte[] imageBytes)
        {
            Bitmap bitmap;
            using (var memoryStream = new MemoryStream(imageBytes))
            {
                bitmap = new Bitmap(memoryStream);
                memoryStream.Close();
            }
            return bitmap;
        }

        private void SaveDiagram(Diagram currentDiagram, string fileNameWithPath)
        {
            // The format follows the end of the path, compared case-sensitively; a path ending in
            // neither vdx nor pdf is not written, though the diagram is still returned to the
            // caller.
            if (fileNameWithPath.EndsWith("vdx"))
            {
                currentDiagram.Save(fileNameWithPath, SaveFileFormat.VDX);
            }

            if (fileNameWithPath.EndsWith("pdf"))
            {
                currentDiagram.Save(fileNameWithPath, SaveFileFormat.PDF);
            }
        }
    }
}
