/*
 * Compiles a theme definition into one byte array: a 4096-byte header, then each widget's pixel
 * data packed back to back. Compile builds the header, then for each widget
 * BuildWidgetRecordAndData picks a builder by widget type. The builder fills a 64-byte record and
 * returns the widget's data. The record is copied into the header, and the data is appended at the
 * running offset, which the record already holds. Images become RGB565 pixels, and text and digit
 * samples become one-byte-per-pixel coverage masks.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Text;

namespace InutilPanel;

public static class SmartMonitorThemeCompiler
{
    /// <summary>
    /// The header ends exactly where the last record slot ends: 128 + 62 * 64 = 4096, so widget
    /// data always starts at offset 4096.
    /// </summary>
    public const int HeaderSize = 4096;
    public const int WidgetRecordSize = 64;
    /// <summary>
    /// Offset 0 holds the first header byte and 64 to 127 the theme block from CreateHeader; widget
    /// record N, counting from 1, starts at 128 + (N - 1) * 64.
    /// </summary>
    public const int FirstWidgetRecordOffset = 128;

    /// <summary>
    /// Compile runs fully before the directory is created or the file written, so a theme that
    /// fails validation leaves the disk untouched.
    /// </summary>
    public static void CompileToFile(SmartMonitorThemeDefinition theme, string outputPath)
    {
        ArgumentNullException.ThrowIfNull(theme);
        ArgumentException.ThrowIfNullOrWhiteSpace(outputPath);

        var bytes = Compile(theme);
        var directory = Path.GetDirectoryName(outputPath);
        // A bare file name yields an empty directory part, which is skipped so the file lands in
        // the current directory.
        if (!string.IsNullOrWhiteSpace(directory))
        {
            Directory.CreateDirectory(directory);
        }

        File.WriteAllBytes(outputPath, bytes);
    }

    public static byte[] Compile(SmartMonitorThemeDefinition theme)
    {
        ArgumentNullException.ThrowIfNull(theme);
        ValidateCanvas(theme.Width, theme.Height);

        // The limit is 62 widgets, the number of 64-byte slots between offset 128 and the header
        // end; ids are index + 1, so they stay within 1 to 62 and CheckedByte never fails for
        // them.
        if (theme.Widgets.Count > (HeaderSize - FirstWidgetRecordOffset) / WidgetRecordSize)
        {
            throw new InvalidOperationException("El formato img.dat reserva 62 registros de widget en la cabecera.");
        }

        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        var header = CreateHeader(theme.Width, theme.Height, theme.Widgets.Count > 0);
        // Written now only to reserve the first 4096 bytes of the stream; the records are copied
        // into this same array during the loop.
        writer.Write(header);

        var dataOffset = HeaderSize;
        for (var index = 0; index < theme.Widgets.Count; index++)
        {
            var widget = theme.Widgets[index];
            var record = new byte[WidgetRecordSize];
            // dataOffset is the position this widget's data will take, and it goes into the record
            // before the data exists; e.g. a 100x50 image at 4096 takes 10000 bytes, so the next
            // widget's data starts at 14096.
            var data = BuildWidgetRecordAndData(widget, index + 1, dataOffset, record);

            Buffer.BlockCopy(record, 0, header, FirstWidgetRecordOffset + index * WidgetRecordSize, WidgetRecordSize);
            // Progress bars return no data, so they take no space and leave the offset unchanged.
            if (data.Length > 0)
            {
                writer.BaseStream.Position = dataOffset;
                writer.Write(data);
                dataOffset += data.Length;
            }
        }

        writer.BaseStream.Position = 0;
        // Rewrites the header now that every record is filled; without this second write the
        // stream would keep the empty record table written first.
        writer.Write(header);
        return stream.ToArray();
    }

    /// <summary>
    /// Keeps the top 5 bits of red, 6 of green and 5 of blue; e.g. (255, 128, 64) gives 0xF800 |
    /// 0x0400 | 0x08 = 0xFC08. Alpha is ignored.
    /// </summary>
    public static ushort ToRgb565(Color color)
    {
        return (ushort)(((color.R & 0xF8) << 8) | ((color.G & 0xFC) << 3) | (color.B >> 3));
    }

    private static byte[] CreateHeader(int width, int height, bool hasWidgets)
    {
        var header = new byte[HeaderSize];
        header[0] = 0x96;

        // The theme block starts at offset 64, reusing the record size as its start; width and
        // height go little-endian at 0x08 and 0x0A within it.
        const int themeBlock = WidgetRecordSize;
        header[themeBlock + 0x00] = 0x81;
        header[themeBlock + 0x07] = 0x01;
        WriteUInt16LittleEndian(header, themeBlock + 0x08, (ushort)width);
        WriteUInt16LittleEndian(header, themeBlock + 0x0A, (ushort)height);
        header[themeBlock + 0x0C] = 0xF7;
        header[themeBlock + 0x0D] = 0x9E;
        header[themeBlock + 0x12] = 0x01;

        // These two bytes are set only when the theme has at least one widget.
        if (hasWidgets)
        {
            header[themeBlock + 0x14] = 0x01;
            header[themeBlock + 0x15] = 0x2C;
        }

        return header;
    }

    /// <summary>
    /// The record arrives zero-filled, so any byte a builder does not set stays 0 in the header.
    /// </summary>
    private static byte[] BuildWidgetRecordAndData(SmartMonitorWidget widget, int id, int dataOffset, byte[] record)
    {
        return widget switch
        {
            SmartMonitorImageWidget image => BuildImage(image, id, dataOffset, record),
            SmartMonitorProgressBarWidget progress => BuildProgressBar(progress, id, record),
            SmartMonitorStaticTextWidget text => BuildStaticText(text, id, dataOffset, record),
            SmartMonitorNumberWidget number => BuildNumber(number, id, dataOffset, record),
            SmartMonitorDateTimeWidget dateTime => BuildDateTime(dateTime, id, dataOffset, record),
            _ => throw new NotSupportedException("Widget no soportado: " + widget.GetType().Name),
        };
    }

    /// <summary>
    /// Record layout: type at 0, id at 1, geometry at 4 to 11, a three-byte data offset at 0x0C and
    /// byte 15 set to 1; the data is width * height * 2 bytes.
    /// </summary>
    private static byte[] BuildImage(SmartMonitorImageWidget widget, int id, int dataOffset, byte[] record)
    {
        ValidateWidget(widget);
        if (!File.Exists(widget.ImagePath))
        {
            throw new FileNotFoundException("No se encontro la imagen del widget Smart Monitor.", widget.ImagePath);
        }

        record[0] = 0x84;
        record[1] = CheckedByte(id);
        WriteGeometry(record, widget.X, widget.Y, widget.Width, widget.Height, 0);
        WriteUInt24Offset(record, 0x0C, dataOffset);
        record[15] = 0x01;

        // The source is stretched to the widget's exact size regardless of its aspect ratio, so
        // the encoded byte count always matches the record geometry.
        using var original = new Bitmap(widget.ImagePath);
        using var resized = ResizeBitmap(original, widget.Width, widget.Height);
        return EncodeRgb565(resized);
    }

    private static byte[] BuildProgressBar(SmartMonitorProgressBarWidget widget, int id, byte[] record)
    {
        ValidateWidget(widget);
        record[0] = 0x8B;
        record[1] = CheckedByte(id);
        // The sensor is stored as its numeric value, little-endian.
        WriteUInt16LittleEndian(record, 0x02, (ushort)widget.Sensor);
        WriteGeometry(record, widget.X, widget.Y, widget.Width, widget.Height, 0x0100);
        // Record colors are RGB565 in big-endian order, unlike pixel data, which EncodeRgb565
        // writes low byte first.
        WriteUInt16BigEndian(record, 0x0E, ToRgb565(widget.ForegroundColor));
        WriteUInt16BigEndian(record, 0x12, ToRgb565(widget.BackgroundColor));
        WriteUInt16BigEndian(record, 0x1A, ToRgb565(widget.FrameColor));
        return [];
    }

    private static byte[] BuildStaticText(SmartMonitorStaticTextWidget widget, int id, int dataOffset, byte[] record)
    {
        ValidateWidget(widget);
        record[0] = 0x93;
        record[1] = CheckedByte(id);
        WriteGeometry(record, widget.X, widget.Y, widget.Width, widget.Height, 0);
        WriteUInt24Offset(record, 0x0C, dataOffset);
        // Static text stores its color as three plain bytes at 0x0F to 0x11, not as RGB565.
        WriteRgb(record, 0x0F, widget.TextColor);
        return RenderTextMask(widget.Text, widget.FontFamily, widget.FontSize, widget.Width, widget.Height, widget.Alignment);
    }

    private static byte[] BuildNumber(SmartMonitorNumberWidget widget, int id, int dataOffset, byte[] record)
    {
        ValidateWidget(widget);
        record[0] = 0x92;
        record[1] = CheckedByte(id);
        WriteUInt16LittleEndian(record, 0x02, (ushort)widget.Sensor);
        WriteGeometry(record, widget.X, widget.Y, widget.Width, widget.Height, 0x0100);
        WriteUInt16BigEndian(record, 0x0C, ToRgb565(widget.TextColor));
        record[15] = widget.TextColor.A;
        WriteUInt24Offset(record, 0x11, dataOffset);

        // The mask and widths are built from "8888" plus the units; e.g. units "%" give "8888%",
        // five characters, and WriteDigitWidths keeps only the first 12.
        var sample = string.IsNullOrEmpty(widget.Units) ? "8888" : "8888" + widget.Units;
        var data = RenderTextMask(sample, widget.FontFamily, widget.FontSize, widget.Width, widget.Height, widget.Alignment);
        WriteDigitWidths(record, 0x14, sample, widget.FontFamily, widget.FontSize);
        return data;
    }

    private static byte[] BuildDateTime(SmartMonitorDateTimeWidget widget, int id, int dataOffset, byte[] record)
    {
        ValidateWidget(widget);
        record[0] = 0x8E;
        record[1] = CheckedByte(id);
        // The format code is 0x15 for "hh:mm:ss" in any letter case and 0x14 for every other
        // format string.
        WriteUInt16LittleEndian(record, 0x02, GetDateTimeFormatCode(widget.Format));
        WriteGeometry(record, widget.X, widget.Y, widget.Width, widget.Height, 0x0100);
        // Date/time color is three RGB bytes at 0x0C to 0x0E with alpha at 15, while numbers put
        // RGB565 at 0x0C.
        WriteRgb(record, 0x0C, widget.TextColor);
        record[15] = widget.TextColor.A;
        WriteUInt24Offset(record, 0x11, dataOffset);

        var sample = CreateDateTimeSample(widget.Format);
        var data = RenderTextMask(sample, widget.FontFamily, widget.FontSize, widget.Width, widget.Height, widget.Alignment);
        WriteDigitWidths(record, 0x14, sample, widget.FontFamily, widget.FontSize);
        // The pattern starts at 0x2D, after the 12 width slots that end at 0x2B; at most 16 bytes
        // reach 0x3C, inside the 64-byte record.
        WriteAscii(record, 0x2D, CreateDateTimePattern(widget.Format), 16);
        return data;
    }

    /// <summary>
    /// Row-major, two bytes per pixel, low byte first; e.g. 0xFC08 is written as 08 FC.
    /// </summary>
    private static byte[] EncodeRgb565(Bitmap bitmap)
    {
        var result = new byte[bitmap.Width * bitmap.Height * 2];
        var offset = 0;
        for (var y = 0; y < bitmap.Height; y++)
        {
            for (var x = 0; x < bitmap.Width; x++)
            {
                var value = ToRgb565(bitmap.GetPixel(x, y));
                result[offset++] = (byte)(value & 0xFF);
                result[offset++] = (byte)(value >> 8);
            }
        }

        return result;
    }

    private static byte[] RenderTextMask(
        string text,
        string fontFamily,
        float fontSize,
        int width,
        int height,
        SmartMonitorHorizontalAlignment alignment)
    {
        // Text is drawn white on black, so each pixel's red channel gives its coverage from 0 to
        // 255, with antialiased edges in between.
        using var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(bitmap);
        graphics.Clear(Color.Black);
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

        try
        {
            using var font = new Font(fontFamily, fontSize, FontStyle.Regular, GraphicsUnit.Point);
            using var brush = new SolidBrush(Color.White);
            using var path = new GraphicsPath();
            // Converts the point size to pixels for AddString; e.g. 12 pt at 96 dpi gives 16 px.
            var em = font.SizeInPoints * graphics.DpiY / 72f;
            path.AddString(text, font.FontFamily, (int)font.Style, em, Point.Empty, StringFormat.GenericDefault);
            // The bounds cover the glyph ink, not the line box, so alignment and vertical
            // centering place the visible shapes inside the widget.
            var bounds = path.GetBounds();
            // Center example: width 100 and an ink width of 40 starting at Left 3 give x = 30 - 3
            // = 27, so the ink spans columns 30 to 70; left alignment puts the ink at column 0 and
            // right alignment ends it at the widget width.
            var x = alignment switch
            {
                SmartMonitorHorizontalAlignment.Center => (width - bounds.Width) / 2f - bounds.Left,
                SmartMonitorHorizontalAlignment.Right => width - bounds.Width - bounds.Left,
                _ => -bounds.Left,
            };
            var y = (height - bounds.Height) / 2f - bounds.Top;
            using var matrix = new Matrix();
            matrix.Translate(x, y);
            path.Transform(matrix);
            graphics.FillPath(brush, path);
        }
        catch (ArgumentException)
        {
            // Fallback keeps the exporter usable when a selected font cannot be rendered.
        }

        // If drawing failed, the bitmap is still all black and the mask is all zeros; ink beyond
        // the widget is clipped by the bitmap size.
        var mask = new byte[width * height];
        var index = 0;
        for (var y = 0; y < height; y++)
        {
            for (var x = 0; x < width; x++)
            {
                var pixel = bitmap.GetPixel(x, y);
                mask[index++] = pixel.R;
            }
        }

        return mask;
    }

    /// <summary>
    /// Fills offsets 4 to 11; heightFlags is ORed into the height word, which number, date/time and
    /// progress bar widgets set to 0x0100 and images and static text leave at 0.
    /// </summary>
    private static void WriteGeometry(byte[] record, int x, int y, int width, int height, ushort heightFlags)
    {
        WriteUInt16LittleEndian(record, 0x04, CheckedUShort(x));
        WriteUInt16LittleEndian(record, 0x06, CheckedUShort(y));
        WriteUInt16LittleEndian(record, 0x08, CheckedUShort(width));
        WriteUInt16LittleEndian(record, 0x0A, (ushort)(CheckedUShort(height) | heightFlags));
    }

    private static Bitmap ResizeBitmap(Bitmap source, int width, int height)
    {
        var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(result);
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        graphics.SmoothingMode = SmoothingMode.HighQuality;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        graphics.DrawImage(source, 0, 0, width, height);
        return result;
    }

    private static void WriteUInt16LittleEndian(byte[] target, int offset, ushort value)
    {
        target[offset] = (byte)(value & 0xFF);
        target[offset + 1] = (byte)(value >> 8);
    }

    private static void WriteUInt16BigEndian(byte[] target, int offset, ushort value)
    {
        target[offset] = (byte)(value >> 8);
        target[offset + 1] = (byte)(value & 0xFF);
    }

    /// <summary>
    /// Three bytes, high byte first: 4096 becomes 00 10 00; values that do not fit in 24 bits are
    /// rejected.
    /// </summary>
    private static void WriteUInt24Offset(byte[] target, int offset, int value)
    {
        if (value < 0 || value > 0xFFFFFF)
        {
            throw new ArgumentOutOfRangeException(nameof(value), value, "El valor no cabe en 24 bits.");
        }

        target[offset] = (byte)((value >> 16) & 0xFF);
        target[offset + 1] = (byte)((value >> 8) & 0xFF);
        target[offset + 2] = (byte)(value & 0xFF);
    }

    private static void WriteRgb(byte[] target, int offset, Color color)
    {
        target[offset] = color.R;
        target[offset + 1] = color.G;
        target[offset + 2] = color.B;
    }

    /// <summary>
    /// Copies at most maxLength bytes and adds no terminator; any trailing zeros come from the
    /// zero-filled record.
    /// </summary>
    private static void WriteAscii(byte[] target, int offset, string value, int maxLength)
    {
        var bytes = Encoding.ASCII.GetBytes(value);
        var count = Math.Min(bytes.Length, maxLength);
        Buffer.BlockCopy(bytes, 0, target, offset, count);
    }

    /// <summary>
    /// Each of the first 12 characters is measured alone with typographic spacing, rounded up to at
    /// least 1 and stored as a 16-bit little-endian value at offset + 2 * i; slots past the sample
    /// length stay 0.
    /// </summary>
    private static void WriteDigitWidths(byte[] record, int offset, string sample, string fontFamily, float fontSize)
    {
        using var bitmap = new Bitmap(1, 1);
        using var graphics = Graphics.FromImage(bitmap);
        using var font = new Font(fontFamily, fontSize, FontStyle.Regular, GraphicsUnit.Point);

        var index = 0;
        foreach (var c in sample.Take(12))
        {
            var size = graphics.MeasureString(c.ToString(), font, PointF.Empty, StringFormat.GenericTypographic);
            WriteUInt16LittleEndian(record, offset + index * 2, (ushort)Math.Max(1, Math.Ceiling(size.Width)));
            index++;
        }
    }

    private static ushort GetDateTimeFormatCode(string format)
    {
        return format.Equals("hh:mm:ss", StringComparison.OrdinalIgnoreCase) ? (ushort)0x0015 : (ushort)0x0014;
    }

    private static void ValidateCanvas(int width, int height)
    {
        // Both sides must be 1 to 65535 because CreateHeader stores them as 16-bit values.
        if (width <= 0 || height <= 0 || width > ushort.MaxValue || height > ushort.MaxValue)
        {
            throw new ArgumentOutOfRangeException(nameof(width), "El lienzo Smart Monitor debe tener dimensiones positivas y caber en ushort.");
        }
    }

    private static void ValidateWidget(SmartMonitorWidget widget)
    {
        // Coordinates must be 0 to 65535 and sizes 1 to 65535, checked before any record byte is
        // written; a failing widget aborts the whole Compile.
        if (widget.Width <= 0 || widget.Height <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(widget), "El widget Smart Monitor debe tener ancho y alto positivos.");
        }

        CheckedUShort(widget.X);
        CheckedUShort(widget.Y);
        CheckedUShort(widget.Width);
        CheckedUShort(widget.Height);
    }

    private static string CreateDateTimeSample(string format)
    {
        // The sample is what gets rendered and measured, so its characters decide the mask and the
        // stored widths.
        return format.Equals("hh:mm:ss", StringComparison.OrdinalIgnoreCase)
            ? "10:38:41"
            : "2026-05-21";
    }

    private static string CreateDateTimePattern(string format)
    {
        return format.Equals("hh:mm:ss", StringComparison.OrdinalIgnoreCase) ? "4:5:6" : "1-2-3";
    }

    private static byte CheckedByte(int value)
    {
        if (value < byte.MinValue || value > byte.MaxValue)
        {
            throw new ArgumentOutOfRangeException(nameof(value), value, "El valor no cabe en byte.");
        }

        return (byte)value;
    }

    private static ushort CheckedUShort(int value)
    {
        if (value < ushort.MinValue || value > ushort.MaxValue)
        {
            throw new ArgumentOutOfRangeException(nameof(value), value, "El valor no cabe en ushort.");
        }

        return (ushort)value;
    }
}
