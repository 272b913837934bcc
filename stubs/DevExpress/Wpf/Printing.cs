// Stand-in for DevExpress WPF Printing (DevExpress.Xpf.Printing): PrintableControlLink exporting a grid view
// as a PDF table; with the small XLSX writer the grid export uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security;
using System.Text;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.Printing
{
    /// <summary>Prints the rows of a grid view as text table pages into a PDF file (A4, Helvetica).</summary>
    public class PrintableControlLink
    {
        private readonly DataViewBase view;

        public PrintableControlLink(DataViewBase view)
        {
            this.view = view ?? throw new ArgumentNullException(nameof(view));
        }

        public bool Landscape { get; set; }

        /// <summary>Page margins in hundredths of an inch.</summary>
        public System.Drawing.Printing.Margins Margins { get; set; } = new System.Drawing.Printing.Margins(100, 100, 100, 100);

        public string DocumentName { get; set; }

        public void ExportToPdf(string filePath)
        {
            using (var stream = File.Create(filePath))
                ExportToPdf(stream);
        }

        /// <summary>
        /// This stub draws every cell as a plain Helvetica 8 pt text run, cut to its column width,
        /// with no grid lines, colors, cell styles or wrapping. The DevExpress link prints the view
        /// as it looks, with its borders and formatting.
        /// </summary>
        public void ExportToPdf(Stream stream)
        {
            double width = Landscape ? 842 : 595, height = Landscape ? 595 : 842;
            double left = Margins.Left * 0.72, right = Margins.Right * 0.72, top = Margins.Top * 0.72, bottom = Margins.Bottom * 0.72;
            const double fontSize = 8, lineHeight = 11;
            var table = view.GetTable();
            var columns = table.Count == 0 ? 0 : table[0].Length;
            var columnWidth = columns == 0 ? 0 : (width - left - right) / columns;
            var maxChars = Math.Max(1, (int)(columnWidth / (fontSize * 0.5)) - 1);
            var linesPerPage = Math.Max(2, (int)((height - top - bottom) / lineHeight));

            var pages = new List<string>();
            var header = table.FirstOrDefault() ?? new string[0];
            var rows = table.Skip(1).ToList();
            var index = 0;
            do
            {
                var content = new StringBuilder();
                var y = height - top - fontSize;
                foreach (var line in new[] { header }.Concat(rows.Skip(index).Take(linesPerPage - 1)))
                {
                    for (var c = 0; c < line.Length; c++)
                    {
                        var text = line[c] ?? string.Empty;
                        if (text.Length > maxChars)
                            text = text.Substring(0, maxChars);
                        content.AppendFormat(CultureInfo.InvariantCulture, "BT /F1 {0} Tf {1:0.##} {2:0.##} Td ({3}) Tj ET\n", fontSize, left + c * columnWidth, y, Escape(text));
                    }
                    y -= lineHeight;
                }
                pages.Add(content.ToString());
                index += linesPerPage - 1;
            }
            while (index < rows.Count);

            PdfWriter.Write(stream, pages, width, height);
        }

        private static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (var ch in s)
            {
                // Characters outside Latin-1 come out as '?' in this stub, because the page uses
                // the standard Helvetica font without embedding it. DevExpress PDF export embeds
                // fonts and keeps Unicode text.
                if (ch == '\\' || ch == '(' || ch == ')')
                    sb.Append('\\').Append(ch);
                else if (ch < 32 || ch > 255)
                    sb.Append('?');
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
    }

    internal static class PdfWriter
    {
        /// <summary>Writes a PDF whose pages draw the given content streams with the Helvetica font.</summary>
        public static void Write(Stream stream, IList<string> pageContents, double width, double height)
        {
            var enc = Encoding.GetEncoding("ISO-8859-1");
            var objects = new List<string>();
            var pageIds = Enumerable.Range(0, pageContents.Count).Select(i => 4 + 2 * i).ToList();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add($"<< /Type /Pages /Kids [{string.Join(" ", pageIds.Select(id => id + " 0 R"))}] /Count {pageIds.Count} >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            foreach (var content in pageContents)
            {
                var id = 4 + objects.Count - 3;
                objects.Add(string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>", width, height, id + 1));
                objects.Add($"<< /Length {enc.GetByteCount(content)} >>\nstream\n{content}endstream");
            }

            var offsets = new List<long>();
            var output = new MemoryStream();
            void Put(string s)
            {
                var bytes = enc.GetBytes(s);
                output.Write(bytes, 0, bytes.Length);
            }
            Put("%PDF-1.4\n");
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(output.Position);
                Put($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = output.Position;
            Put($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                Put(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
            Put($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            output.Position = 0;
            output.CopyTo(stream);
        }
    }
}

namespace DevExpress.Xpf.Grid
{
    /// <summary>Writes one worksheet of values (numbers as numbers, the rest as text) into an .xlsx file.</summary>
    internal static class XlsxWriter
    {
        private const string Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private const string RelNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        public static void Write(string path, IList<IList<object>> rows)
        {
            if (File.Exists(path))
                File.Delete(path);
            using (var package = Package.Open(path, FileMode.Create))
            {
                var workbookUri = new Uri("/xl/workbook.xml", UriKind.Relative);
                var sheetUri = new Uri("/xl/worksheets/sheet1.xml", UriKind.Relative);
                var workbook = package.CreatePart(workbookUri, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml");
                var sheet = package.CreatePart(sheetUri, "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml");
                package.CreateRelationship(workbookUri, TargetMode.Internal, RelNs + "/officeDocument", "rId1");
                workbook.CreateRelationship(new Uri("worksheets/sheet1.xml", UriKind.Relative), TargetMode.Internal, RelNs + "/worksheet", "rId1");

                WriteText(workbook, $"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><workbook xmlns=\"{Main}\" xmlns:r=\"{RelNs}\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");

                var sb = new StringBuilder();
                sb.Append($"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><worksheet xmlns=\"{Main}\"><sheetData>");
                for (var r = 0; r < rows.Count; r++)
                {
                    sb.Append($"<row r=\"{r + 1}\">");
                    for (var c = 0; c < rows[r].Count; c++)
                    {
                        var value = rows[r][c];
                        var cell = ColumnName(c) + (r + 1);
                        if (value is IConvertible conv && !(value is string) && !(value is char) && !(value is bool) && !(value is DateTime) && !(value is Enum))
                            sb.Append($"<c r=\"{cell}\"><v>{conv.ToString(CultureInfo.InvariantCulture)}</v></c>");
                        else if (value != null)
                            sb.Append($"<c r=\"{cell}\" t=\"inlineStr\"><is><t>{SecurityElement.Escape(Convert.ToString(value, CultureInfo.CurrentCulture))}</t></is></c>");
                    }
                    sb.Append("</row>");
                }
                sb.Append("</sheetData></worksheet>");
                WriteText(sheet, sb.ToString());
            }
        }

        private static void WriteText(PackagePart part, string text)
        {
            using (var writer = new StreamWriter(part.GetStream(FileMode.Create), new UTF8Encoding(false)))
                writer.Write(text);
        }

        private static string ColumnName(int index)
        {
            var name = string.Empty;
            for (index++; index > 0; index = (index - 1) / 26)
                name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }
    }
}
