// Stand-in for Aspose.Diagram's renderer (Aspose.Diagram is paid and not served here): draws each page
// as a plain PDF page of its size, each shape with a size as its outline, fill and text, sub-shapes inside
// their group, and each connector as a straight line, in the standard Helvetica font.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using static System.FormattableString;

namespace Aspose.Diagram
{
    internal static class Pdf
    {
        const double PointsPerInch = 72;
        const double DefaultFontSize = 8;

        internal static void Write(Diagram diagram, string fileName)
        {
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var pages = new List<string>();
            foreach (var page in diagram.Pages)
            {
                var content = new StringBuilder();
                foreach (var shape in page.Shapes) Draw(content, shape, 0, 0);
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}endstream");
                objects.Add(Invariant($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {page.PageSheet.PageProps.PageWidth.Value * PointsPerInch:0.##} {page.PageSheet.PageProps.PageHeight.Value * PointsPerInch:0.##}] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>"));
                pages.Add($"{objects.Count} 0 R");
            }
            objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", pages)}] /Count {pages.Count} >>";

            // Text is written as ISO-8859-1 in the standard Helvetica, which is not embedded, so
            // any character outside Latin-1 becomes '?', unlike Aspose, which embeds the fonts it
            // draws with.
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            using (var output = new MemoryStream())
            {
                void Put(string text) { var bytes = latin1.GetBytes(text); output.Write(bytes, 0, bytes.Length); }
                var offsets = new List<long>();
                Put("%PDF-1.4\n");
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(output.Position);
                    Put($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
                }
                var xref = output.Position;
                Put($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n" + string.Concat(offsets.Select(offset => $"{offset:D10} 00000 n \n")));
                Put($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
                File.WriteAllBytes(fileName, output.ToArray());
            }
        }

        /// <summary>Draws the shape, whose parent's lower left corner stands at the origin (inches).</summary>
        static void Draw(StringBuilder pdf, Shape shape, double originX, double originY)
        {
            var weight = (shape.Cells.ContainsKey("Line/LineWeight") ? shape.Line.LineWeight.Value : 0.01) * PointsPerInch;
            var dash = shape.Line.LinePattern.Value == 2 ? "[6 3] 0 d" : "";
            if (shape.IsConnector)
            {
                double x1 = (originX + shape["XForm1D/BeginX"]) * PointsPerInch, y1 = (originY + shape["XForm1D/BeginY"]) * PointsPerInch;
                double x2 = (originX + shape["XForm1D/EndX"]) * PointsPerInch, y2 = (originY + shape["XForm1D/EndY"]) * PointsPerInch;
                pdf.Append(Invariant($"q {weight:0.##} w {dash} {x1:0.##} {y1:0.##} m {x2:0.##} {y2:0.##} l S Q\n"));
                var length = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
                if (shape["Line/EndArrow"] > 0 && length > 0)
                {
                    double dx = (x2 - x1) / length, dy = (y2 - y1) / length;
                    pdf.Append(Invariant($"{x2:0.##} {y2:0.##} m {x2 - 7 * dx - 3 * dy:0.##} {y2 - 7 * dy + 3 * dx:0.##} l {x2 - 7 * dx + 3 * dy:0.##} {y2 - 7 * dy - 3 * dx:0.##} l f\n"));
                }
                DrawText(pdf, shape, (x1 + x2) / 2, (y1 + y2) / 2 + DefaultFontSize);
                return;
            }

            double width = shape["XForm/Width"], height = shape["XForm/Height"];
            if (width <= 0 || height <= 0) return;
            double left = originX + shape["XForm/PinX"] - width / 2, bottom = originY + shape["XForm/PinY"] - height / 2;
            var box = Invariant($"{left * PointsPerInch:0.##} {bottom * PointsPerInch:0.##} {width * PointsPerInch:0.##} {height * PointsPerInch:0.##} re");
            if (shape.Cells.TryGetValue("Fill/FillForegnd", out var fill))
            {
                var transparency = shape.Fill.FillForegndTrans.Value;
                var rgb = Enumerable.Range(0, 3).Select(i => int.Parse(fill.Substring(1 + 2 * i, 2), NumberStyles.HexNumber) / 255.0 * (1 - transparency) + transparency);
                pdf.Append(Invariant($"q {string.Join(" ", rgb.Select(c => c.ToString("0.###", CultureInfo.InvariantCulture)))} rg {box} f Q\n"));
            }
            pdf.Append(Invariant($"q {weight:0.##} w {dash} {box} S Q\n"));
            DrawText(pdf, shape, (left + width / 2) * PointsPerInch, (bottom + height / 2) * PointsPerInch);
            foreach (var subShape in shape.Shapes) Draw(pdf, subShape, left, bottom);
        }

        /// <summary>Writes the shape's text centred on the point, a line for each of its lines.</summary>
        static void DrawText(StringBuilder pdf, Shape shape, double centreX, double centreY)
        {
            var lines = shape.Text.Value.PlainText.Split('\n').Select(line => line.TrimEnd('\r')).ToArray();
            var size = shape.Chars.Count > 0 && shape.Chars[0].Size.Value > 0 ? shape.Chars[0].Size.Value * PointsPerInch : DefaultFontSize;
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Length == 0) continue;
                // Each character is taken as a quarter of the font size wide instead of being
                // measured, so centring is approximate, unlike Aspose, which lays text out with
                // the font's metrics.
                var x = centreX - lines[i].Length * size * 0.25;
                var y = centreY + (lines.Length - 1 - 2 * i) * size * 0.6 - size * 0.35;
                var text = lines[i].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
                pdf.Append(Invariant($"BT /F1 {size:0.##} Tf {x:0.##} {y:0.##} Td ({text}) Tj ET\n"));
            }
        }
    }
}
