/*
 * Wraps the native hidapi library to find the panel and exchange raw reports with it. Open and
 * Enumerate both check that hidapi.dll sits beside the executable and call hid_init before any
 * other native call. Open returns an instance holding one device handle, which Write and Read use
 * until Dispose closes it. Enumerate walks hidapi's linked list of device records and frees the
 * list once iteration ends.
 */
using System.Runtime.InteropServices;

namespace InutilPanel;

public sealed class SmartMonitorHid : IDisposable
{
    /// <summary>
    /// Handle returned by hid_open; Open throws before constructing an instance if it is zero.
    /// </summary>
    private readonly IntPtr _device;

    private SmartMonitorHid(IntPtr device)
    {
        _device = device;
    }

    /// <summary>
    /// Opens the first device matching both ids; passing IntPtr.Zero as the serial means no serial
    /// filter. A zero handle comes back when nothing matches or another program holds the device,
    /// hence the hint in the message.
    /// </summary>
    public static SmartMonitorHid Open(ushort vendorId, ushort productId)
    {
        EnsureNativeAvailable();
        Native.hid_init();
        var device = Native.hid_open(vendorId, productId, IntPtr.Zero);
        if (device == IntPtr.Zero)
        {
            throw new InvalidOperationException(
                $"No se pudo abrir HID VID_{vendorId:X4}&PID_{productId:X4}. Cierra la app original si está usando el panel.");
        }

        return new SmartMonitorHid(device);
    }

    /// <summary>
    /// Being an iterator, the DLL check and enumeration run only when iteration starts, not at the
    /// call. The finally frees the list whether the loop ends or the caller stops early and
    /// disposes the enumerator. Passing 0 for both ids lists every HID device.
    /// </summary>
    public static IEnumerable<string> Enumerate()
    {
        EnsureNativeAvailable();
        Native.hid_init();
        var first = Native.hid_enumerate(0, 0);
        var current = first;

        try
        {
            while (current != IntPtr.Zero)
            {
                // Copies the native record field by field; its string pointers still point into
                // the list, so they are read here, before the list is freed.
                var info = Marshal.PtrToStructure<Native.HidDeviceInfo>(current);
                var manufacturer = PtrToStringUni(info.manufacturer_string);
                var product = PtrToStringUni(info.product_string);

                yield return $"VID_{info.vendor_id:X4}&PID_{info.product_id:X4} usage={info.usage_page:X4}:{info.usage:X4} {manufacturer} {product} {Marshal.PtrToStringAnsi(info.path)}";
                current = info.next;
            }
        }
        finally
        {
            if (first != IntPtr.Zero)
            {
                Native.hid_free_enumeration(first);
            }
        }
    }

    /// <summary>
    /// Copies the span to an array for P/Invoke marshalling; an error (-1) or a short write both
    /// throw, so a partial send is never reported as success.
    /// </summary>
    public void Write(ReadOnlySpan<byte> report)
    {
        var bytes = report.ToArray();
        var written = Native.hid_write(_device, bytes, (UIntPtr)bytes.Length);
        if (written != bytes.Length)
        {
            throw new IOException($"hid_write devolvió {written}, esperado {bytes.Length}.");
        }
    }

    public byte[] Read(int timeoutMilliseconds)
    {
        // Reports are read into 64 bytes; any bytes of a longer report past that are lost.
        var buffer = new byte[64];
        var read = Native.hid_read_timeout(_device, buffer, (UIntPtr)buffer.Length, timeoutMilliseconds);
        if (read < 0)
        {
            throw new IOException("hid_read_timeout devolvió error.");
        }

        // Zero means the timeout passed with no report, which is returned as an empty array rather
        // than as an error.
        if (read == 0)
        {
            return [];
        }

        if (read == buffer.Length)
        {
            return buffer;
        }

        // For example, a 20-byte read returns a new 20-byte copy, while a full 64-byte read
        // returns the buffer itself.
        return buffer.AsSpan(0, read).ToArray();
    }

    public void Dispose()
    {
        if (_device != IntPtr.Zero)
        {
            Native.hid_close(_device);
        }
    }

    /// <summary>
    /// hidapi strings are wchar_t, which PtrToStringUni reads as UTF-16, as wchar_t is on Windows.
    /// </summary>
    private static string PtrToStringUni(IntPtr ptr)
    {
        return ptr == IntPtr.Zero ? "" : Marshal.PtrToStringUni(ptr) ?? "";
    }

    /// <summary>
    /// Only checks that the file exists; it does not load it, so a DLL that cannot load still fails
    /// at the first native call.
    /// </summary>
    private static void EnsureNativeAvailable()
    {
        var baseDir = AppContext.BaseDirectory;
        var dll = Path.Combine(baseDir, "hidapi.dll");
        if (!File.Exists(dll))
        {
            throw new FileNotFoundException(
                "Falta hidapi.dll junto al ejecutable. El proyecto copia el DLL real desde _smartmonitor_sniff si existe.",
                dll);
        }
    }

    private static class Native
    {
        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hid_init();

        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr hid_enumerate(ushort vendor_id, ushort product_id);

        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hid_free_enumeration(IntPtr devs);

        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr hid_open(ushort vendor_id, ushort product_id, IntPtr serial_number);

        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hid_write(IntPtr device, byte[] data, UIntPtr length);

        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hid_read_timeout(IntPtr device, byte[] data, UIntPtr length, int milliseconds);

        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void hid_close(IntPtr device);

        /// <summary>
        /// PtrToStructure copies by position, so field order and types must match the native
        /// hid_device_info layout.
        /// </summary>
        public struct HidDeviceInfo
        {
            public IntPtr path;
            public ushort vendor_id;
            public ushort product_id;
            public IntPtr serial_number;
            public ushort release_number;
            public IntPtr manufacturer_string;
            public IntPtr product_string;
            public ushort usage_page;
            public ushort usage;
            public int interface_number;
            public IntPtr next;
        }
    }
}
