/*
 * Captures barcodes from a keyboard-emulating scanner on one WPF window through two paths: Raw
 * Input WM_INPUT messages read in a window hook, which identify the sending device, and the
 * window's PreviewKeyDown events, the wedge path. Each path fills its own buffer, drops a partial
 * entry when keys come more than 80 ms apart, and on Enter passes a trimmed text of at least three
 * characters to the callback. The first device whose raw keys yield such a barcode becomes the
 * only raw device accepted, and wedge keys are swallowed for 200 ms after each of its keys. The
 * constructor starts both paths and Dispose stops them.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Plugin.PelnoLor.App.Wpf.Helpers
{
    public sealed class WindowBarcodeScanner : IDisposable
    {
        /// <summary>
        /// WM_INPUT, the only message WndProc acts on.
        /// </summary>
        private const int WmInput = 0x00FF;

        /// <summary>
        /// Command codes for GetRawInputData, which reads the whole input record, and
        /// GetRawInputDeviceInfo, which reads the device name.
        /// </summary>
        private const int RidInput = 0x10000003;
        private const int RidDeviceName = 0x20000007;
        /// <summary>
        /// Usage page and usage for generic desktop keyboards, so the registration covers every
        /// keyboard-class device, scanner or not.
        /// </summary>
        private const ushort HidUsagePageGeneric = 0x01;
        private const ushort HidUsageGenericKeyboard = 0x06;
        /// <summary>
        /// Input sink keeps WM_INPUT arriving while the window is not in the foreground, and device
        /// notify adds arrival and removal notices; remove, with a null target, unregisters.
        /// </summary>
        private const int RidevInputSink = 0x00000100;
        private const int RidevDevNotify = 0x00002000;
        private const int RidevRemove = 0x00000001;
        private const int RimTypeKeyboard = 1;
        /// <summary>
        /// MapVirtualKey mode that turns a scan code into a left- or right-specific virtual key.
        /// </summary>
        private const uint MapTypeScanCodeToVirtualKeyExtended = 3;

        /// <summary>
        /// Keys more than 80 ms apart start a new entry, and Flush rejects entries shorter than
        /// three characters after trimming.
        /// </summary>
        private const int DefaultMaxInterCharGapMs = 80;
        private const int DefaultMinimumBarcodeLength = 3;

        private const bool DefaultKeyboardWedgeEnabled = true;
        /// <summary>
        /// With suppression on, wedge keys that come within 200 ms of the last raw key from the
        /// chosen scanner are swallowed.
        /// </summary>
        private const bool DefaultSuppressWedgeWhenRawActive = true;
        private const int DefaultWedgeSuppressionWindowMs = 200;
        private const bool DefaultConsumeWedgeKeys = false;

        /// <summary>
        /// RawKeyboard.Flags bits: break marks a key release, and E0 marks the extended-key prefix
        /// used to tell right-hand Ctrl and Alt apart.
        /// </summary>
        private const ushort RiKeyBreak = 0x0001;
        private const ushort RiKeyE0 = 0x0002;

        private const ushort VkBack = 0x08;
        private const ushort VkTab = 0x09;
        private const ushort VkReturn = 0x0D;
        private const ushort VkSpace = 0x20;

        private const ushort Vk0 = 0x30;
        private const ushort Vk9 = 0x39;
        private const ushort VkA = 0x41;
        private const ushort VkZ = 0x5A;

        private const ushort VkNumpad0 = 0x60;
        private const ushort VkNumpad9 = 0x69;
        private const ushort VkMultiply = 0x6A;
        private const ushort VkAdd = 0x6B;
        private const ushort VkSeparator = 0x6C;
        private const ushort VkSubtract = 0x6D;
        private const ushort VkDecimal = 0x6E;
        private const ushort VkDivide = 0x6F;

        private const ushort VkShift = 0x10;
        private const ushort VkLShift = 0xA0;
        private const ushort VkRShift = 0xA1;

        private const ushort VkOem1 = 0xBA;
        private const ushort VkOemPlus = 0xBB;
        private const ushort VkOemComma = 0xBC;
        private const ushort VkOemMinus = 0xBD;
        private const ushort VkOemPeriod = 0xBE;
        private const ushort VkOem2 = 0xBF;
        private const ushort VkOem3 = 0xC0;
        private const ushort VkOem4 = 0xDB;
        private const ushort VkOem5 = 0xDC;
        private const ushort VkOem6 = 0xDD;
        private const ushort VkOem7 = 0xDE;

        /// <summary>
        /// Separate buffers keep raw and wedge characters apart; both are touched only on the
        /// window's thread, which runs the hook and the key events.
        /// </summary>
        private readonly StringBuilder _rawBuffer = new StringBuilder();
        private readonly StringBuilder _wedgeBuffer = new StringBuilder();
        private readonly TimeSpan _maxInterCharGap = TimeSpan.FromMilliseconds(DefaultMaxInterCharGapMs);
        private readonly TimeSpan _wedgeSuppressionWindow = TimeSpan.FromMilliseconds(DefaultWedgeSuppressionWindowMs);

        private readonly Action<string> _processBarcode;
        private readonly Window _window;

        /// <summary>
        /// Window handle and source set by Start and cleared by Stop; the hook stays attached only
        /// between the two.
        /// </summary>
        private HwndSource _hwndSource;
        private IntPtr _hwnd = IntPtr.Zero;
        /// <summary>
        /// Zero until a raw barcode is flushed successfully; from then on IsScannerDevice accepts
        /// only this handle.
        /// </summary>
        private IntPtr _selectedScannerDevice = IntPtr.Zero;
        /// <summary>
        /// DateTime.MinValue means no key yet, and the gap checks skip their reset when they see
        /// it.
        /// </summary>
        private DateTime _lastRawCharTimeUtc = DateTime.MinValue;
        private DateTime _lastWedgeCharTimeUtc = DateTime.MinValue;

        /// <summary>
        /// Shift state as seen on the raw path, updated from the scanner's shift press and release
        /// records rather than the system keyboard state.
        /// </summary>
        private bool _scannerShiftPressed;
        /// <summary>
        /// Set once the wedge buffer reaches two characters, and cleared on each wedge Enter,
        /// Escape or gap reset.
        /// </summary>
        private bool _isWedgeInput;
        private bool _isDisposed;

        /// <summary>
        /// Starts capturing at once; view must not be null, while a null processBarcode means
        /// barcodes are only logged.
        /// </summary>
        public WindowBarcodeScanner(Window view, Action<string> processBarcode)
        {
            _window = view ?? throw new ArgumentNullException(nameof(view));
            _processBarcode = processBarcode;

            Start();
        }

        /// <summary>
        /// A second call returns early, and since the flag is set before Stop runs, WndProc ignores
        /// any WM_INPUT still dispatched.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            Stop();
        }

        /// <summary>
        /// Applies the same character table to a WPF key and its modifiers; keys with no entry give
        /// an empty string, and Key.D2 with Shift gives "@".
        /// </summary>
        public string ConvertKeyToString(Key key, ModifierKeys modifierKeys)
        {
            ushort virtualKey = (ushort) KeyInterop.VirtualKeyFromKey(key);
            bool shiftPressed = (modifierKeys & ModifierKeys.Shift) == ModifierKeys.Shift;

            char? pressKey = ConvertVirtualKeyToAscii(virtualKey, shiftPressed);
            if (!pressKey.HasValue)
            {
                return string.Empty;
            }

            return pressKey.Value.ToString(CultureInfo.InvariantCulture);
        }

        private void Start()
        {
            _rawBuffer.Clear();
            _wedgeBuffer.Clear();

            _selectedScannerDevice = IntPtr.Zero;
            _lastRawCharTimeUtc = DateTime.MinValue;
            _lastWedgeCharTimeUtc = DateTime.MinValue;
            _scannerShiftPressed = false;
            _isWedgeInput = false;

            // EnsureHandle creates the Win32 window if it does not exist yet, so capture can start
            // before the window is shown.
            _hwnd = EnsureHandleCreated(_window);
            _hwndSource = HwndSource.FromHwnd(_hwnd);

            if (_hwndSource is null)
            {
                throw new InvalidOperationException("Unable to create HwndSource for WindowBarcodeScanner.");
            }

            // The hook is attached before registration so WM_INPUT has a handler from the first
            // message; if registration throws, the hook stays attached and the key events below
            // are never subscribed.
            _hwndSource.AddHook(WndProc);
            RegisterForRawKeyboardInput(_hwnd, isRegister: true);

            _window.PreviewTextInput += OnPreviewTextInput;
            _window.PreviewKeyDown += OnPreviewKeyDown;
        }

        private void Stop()
        {
            try
            {
                // Errors from unregistering are swallowed, so the hook, the event handlers and the
                // state below are still released.
                RegisterForRawKeyboardInput(_hwnd, isRegister: false);
            }
            catch
            {
                // ignored
            }

            if (_hwndSource is not null)
            {
                _hwndSource.RemoveHook(WndProc);
            }

            _window.PreviewTextInput -= OnPreviewTextInput;
            _window.PreviewKeyDown -= OnPreviewKeyDown;

            _hwnd = IntPtr.Zero;
            _hwndSource = null;
            _rawBuffer.Clear();
            _wedgeBuffer.Clear();

            _selectedScannerDevice = IntPtr.Zero;
            _lastRawCharTimeUtc = DateTime.MinValue;
            _lastWedgeCharTimeUtc = DateTime.MinValue;
            _scannerShiftPressed = false;
            _isWedgeInput = false;
        }

        /// <summary>
        /// Never sets handled and always returns zero, so every message, WM_INPUT included,
        /// continues to the window's other hooks and default handling.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WmInput || _isDisposed)
            {
                return IntPtr.Zero;
            }

            ProcessRawInput(lParam);
            return IntPtr.Zero;
        }

        private void ProcessRawInput(IntPtr rawInputHandle)
        {
            // GetRawInputData is called twice: first with no buffer to learn dataSize, then with
            // an unmanaged buffer of that size; uint.MaxValue signals failure on either call.
            uint size = (uint) Marshal.SizeOf(typeof(RawInputHeader));
            uint dataSize = 0;

            uint queryResult = GetRawInputData(
                rawInputHandle,
                RidInput,
                IntPtr.Zero,
                ref dataSize,
                size);

            if (queryResult == uint.MaxValue || dataSize == 0)
            {
                return;
            }

            IntPtr buffer = Marshal.AllocHGlobal((int) dataSize);

            try
            {
                uint readResult = GetRawInputData(
                    rawInputHandle,
                    RidInput,
                    buffer,
                    ref dataSize,
                    size);

                if (readResult == uint.MaxValue)
                {
                    return;
                }

                // The record is copied into managed structs before any check, and the finally
                // block frees the buffer on every exit path.
                RawInput raw = (RawInput) Marshal.PtrToStructure(buffer, typeof(RawInput));

                if (raw.Header.Type != RimTypeKeyboard)
                {
                    return;
                }

                // Records from devices that IsScannerDevice rejects are dropped here; the flags do
                // not include RIDEV_NOLEGACY, so every keyboard, the scanner included, still
                // produces the ordinary key events the wedge path reads.
                if (!IsScannerDevice(raw.Header.Device))
                {
                    return;
                }

                RawKeyboard keyboard = raw.Data.Keyboard;

                bool isBreak = (keyboard.Flags & RiKeyBreak) == RiKeyBreak;
                ushort virtualKey = NormalizeVirtualKey(keyboard);

                // Debug.WriteLine and its arguments are compiled out of release builds, so the
                // per-key device-name lookup here runs only in debug builds.
                Debug.WriteLine(
                    $"RAW KEY: device=0x{raw.Header.Device.ToInt64():X}, name={TryGetRawDeviceName(raw.Header.Device)}, vkey=0x{virtualKey:X2}, makeCode=0x{keyboard.MakeCode:X2}, flags=0x{keyboard.Flags:X4}",
                    "RawInput");

                bool isShiftKey =
                    virtualKey == VkShift ||
                    virtualKey == VkLShift ||
                    virtualKey == VkRShift;

                // Shift records only update _scannerShiftPressed: a press sets it, a release
                // clears it, and neither adds a character.
                if (isShiftKey)
                {
                    _scannerShiftPressed = !isBreak;
                    return;
                }

                // Other key releases are dropped, so each character comes from its key press only.
                if (isBreak)
                {
                    return;
                }

                HandleRawKeyDown(virtualKey, raw.Header.Device);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Updates the raw buffer for one key press; the timestamp is refreshed for every key,
        /// including Enter, Backspace and keys with no character.
        /// </summary>
        private void HandleRawKeyDown(ushort vKey, IntPtr device)
        {
            DateTime now = DateTime.UtcNow;

            // Example: keys at 0 ms and 50 ms stay together, but a key at 140 ms, 90 ms after the
            // previous one, clears the partial entry before it is added.
            if (_rawBuffer.Length > 0 &&
                _lastRawCharTimeUtc != DateTime.MinValue &&
                now - _lastRawCharTimeUtc > _maxInterCharGap)
            {
                _rawBuffer.Clear();
            }

            _lastRawCharTimeUtc = now;

            if (vKey == VkReturn)
            {
                // A device is taken as the scanner once it has sent a barcode; a keyboard sends none.
                if (Flush(_rawBuffer, "RAW"))
                {
                    // Example: a scanner sending 1, 2, 3 and Enter passes "123" to the callback
                    // and becomes the selected device, while "12" and Enter would not select it.
                    _selectedScannerDevice = device;
                }

                // Wedge state is dropped whether or not the raw flush succeeded, so a later wedge
                // Enter cannot flush again keystrokes the wedge path gathered for the same entry.
                _wedgeBuffer.Clear();
                _isWedgeInput = false;
                _lastWedgeCharTimeUtc = DateTime.MinValue;

                return;
            }

            if (vKey == VkBack)
            {
                if (_rawBuffer.Length > 0)
                {
                    // Backspace removes the last buffered character and does nothing on an empty
                    // buffer.
                    _rawBuffer.Length--;
                }

                return;
            }

            // Keys the table cannot map, such as function keys, add nothing but have already
            // refreshed the gap timer.
            char? ch = ConvertVirtualKeyToAscii(vKey, _scannerShiftPressed);
            if (!ch.HasValue)
            {
                return;
            }

            _rawBuffer.Append(ch.Value);
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text))
            {
                return;
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Within 200 ms of a raw key from the chosen scanner, every key event is marked
            // handled, which stops its routing to the window's elements, and it skips the wedge
            // buffer and its timestamp, whichever device sent it.
            if (ShouldSuppressWedge(DateTime.UtcNow))
            {
                e.Handled = true;
                return;
            }

            DateTime now = DateTime.UtcNow;

            if (_wedgeBuffer.Length > 0 &&
                _lastWedgeCharTimeUtc != DateTime.MinValue &&
                now - _lastWedgeCharTimeUtc > _maxInterCharGap)
            {
                _wedgeBuffer.Clear();
                _isWedgeInput = false;
            }

            _lastWedgeCharTimeUtc = now;

            // Enter flushes any wedge text but is not marked handled, and a wedge flush never
            // selects a device.
            if (e.Key == Key.Return)
            {
                if (_isWedgeInput || _wedgeBuffer.Length > 0)
                {
                    Flush(_wedgeBuffer, "WEDGE");

                    _isWedgeInput = false;
                    _lastWedgeCharTimeUtc = DateTime.MinValue;
                }

                return;
            }

            if (e.Key == Key.Escape)
            {
                _wedgeBuffer.Clear();
                _isWedgeInput = false;
                _lastWedgeCharTimeUtc = DateTime.MinValue;

                return;
            }

            if (e.Key == Key.Back)
            {
                if (_wedgeBuffer.Length > 0)
                {
                    _wedgeBuffer.Length--;
                }

                return;
            }

            ushort virtualKey = (ushort) KeyInterop.VirtualKeyFromKey(e.Key);
            // Unlike the raw path, shift here comes from the current WPF keyboard state.
            bool shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            char? ch = ConvertVirtualKeyToAscii(virtualKey, shiftPressed);
            if (!ch.HasValue)
            {
                return;
            }

            _wedgeBuffer.Append(ch.Value);

            if (!_isWedgeInput && _wedgeBuffer.Length >= 2)
            {
                _isWedgeInput = true;
            }
        }

        /// <summary>
        /// Returns true only when a barcode was passed on, even when the callback is null; the
        /// buffer is cleared before the length check, so rejected text is discarded too.
        /// </summary>
        private bool Flush(StringBuilder buffer, string source)
        {
            if (buffer.Length == 0)
            {
                return false;
            }

            // Trim strips whitespace only at the ends, so "  12 " becomes "12" and is rejected for
            // having fewer than three characters.
            string result = buffer.ToString().Trim();
            buffer.Clear();

            if (string.IsNullOrWhiteSpace(result) || result.Length < DefaultMinimumBarcodeLength)
            {
                return false;
            }

            Log.Information("Barcode scanned: {Barcode}", result);
            Log.Debug("BarcodeScanned; source={Source}, value='{Barcode}'", source, result);

            _processBarcode?.Invoke(result);
            return true;
        }

        /// <summary>
        /// True only when a scanner is selected and its last raw key came 200 ms ago or less; a
        /// wedge key 150 ms after a raw key is suppressed, and one 250 ms after is not.
        /// </summary>
        private bool ShouldSuppressWedge(DateTime nowUtc)
        {
            if (!DefaultSuppressWedgeWhenRawActive)
            {
                return false;
            }

            if (_lastRawCharTimeUtc == DateTime.MinValue || _selectedScannerDevice == IntPtr.Zero)
            {
                return false;
            }

            return nowUtc - _lastRawCharTimeUtc <= _wedgeSuppressionWindow;
        }

        private bool IsScannerDevice(IntPtr deviceHandle)
        {
            if (deviceHandle == IntPtr.Zero)
            {
                return false;
            }

            if (_selectedScannerDevice != IntPtr.Zero)
            {
                return _selectedScannerDevice == deviceHandle;
            }

            // Before selection, the device name is fetched for every record and judged by its
            // text: it must contain "HID#" and must not contain "IG_", both compared
            // case-insensitively. Keys from every device that passes feed the one raw buffer.
            string name = TryGetRawDeviceName(deviceHandle);
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            bool looksLikeHid =
                name.IndexOf("HID#", StringComparison.OrdinalIgnoreCase) >= 0;

            bool isKeyboardInterface =
                name.IndexOf("IG_", StringComparison.OrdinalIgnoreCase) >= 0;

            bool looksLikeScanner = looksLikeHid && !isKeyboardInterface;

            if (looksLikeScanner)
            {
                Debug.WriteLine($"UsbRawStrategy takes input of device: {name}", "RawInput");
                return true;
            }

            Debug.WriteLine($"UsbRawStrategy ignored device: {name}", "RawInput");
            return false;
        }

        private static IntPtr EnsureHandleCreated(Window window)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);

            if (helper.Handle == IntPtr.Zero)
            {
                return new WindowInteropHelper(window).EnsureHandle();
            }

            return helper.Handle;
        }

        /// <summary>
        /// Uses the same two-call pattern as ProcessRawInput; the ANSI entry point fills a
        /// null-terminated byte string that PtrToStringAnsi reads back, and any failure or zero
        /// size gives null.
        /// </summary>
        private static string TryGetRawDeviceName(IntPtr deviceHandle)
        {
            uint size = 0;

            uint sizeResult = GetRawInputDeviceInfo(
                deviceHandle,
                RidDeviceName,
                IntPtr.Zero,
                ref size);

            if (sizeResult == uint.MaxValue || size == 0)
            {
                return null;
            }

            IntPtr buffer = Marshal.AllocHGlobal((int) size);

            try
            {
                uint result = GetRawInputDeviceInfo(
                    deviceHandle,
                    RidDeviceName,
                    buffer,
                    ref size);

                if (result == uint.MaxValue)
                {
                    return null;
                }

                return Marshal.PtrToStringAnsi(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// A VKey of 0xFF becomes 0, which the character table maps to nothing.
        /// </summary>
        private static ushort NormalizeVirtualKey(RawKeyboard keyboard)
        {
            if (keyboard.VKey == 0xFF)
            {
                return 0;
            }

            ushort virtualKey = keyboard.VKey;
            bool isE0 = (keyboard.Flags & RiKeyE0) == RiKeyE0;

            // Generic Shift is resolved from its scan code to a left- or right-specific code, and
            // keeps the generic code if the mapping returns 0. Generic Ctrl (0x11) and Alt (0x12)
            // become left or right codes from the E0 flag, so Ctrl with E0 gives 0xA3.
            if (virtualKey == VkShift)
            {
                uint mapped = MapVirtualKey(keyboard.MakeCode, MapTypeScanCodeToVirtualKeyExtended);

                if (mapped != 0)
                {
                    virtualKey = (ushort) mapped;
                }
            }
            else if (virtualKey == 0x11)
            {
                virtualKey = isE0 ? (ushort) 0xA3 : (ushort) 0xA2;
            }
            else if (virtualKey == 0x12)
            {
                virtualKey = isE0 ? (ushort) 0xA5 : (ushort) 0xA4;
            }

            return virtualKey;
        }

        /// <summary>
        /// A fixed table of US-layout characters that ignores the active keyboard layout and Caps
        /// Lock; only the shift flag changes letters, top-row digits and punctuation. Example: 0x33
        /// with shift gives '#', and 0x44 gives 'd'.
        /// </summary>
        private static char? ConvertVirtualKeyToAscii(ushort vKey, bool shiftPressed)
        {
            if (vKey >= VkA && vKey <= VkZ)
            {
                char c = (char) ('a' + (vKey - VkA));
                return shiftPressed ? char.ToUpperInvariant(c) : c;
            }

            if (vKey >= Vk0 && vKey <= Vk9)
            {
                int digitIndex = vKey - Vk0;
                string normal = "0123456789";
                string shifted = ")!@#$%^&*(";

                return shiftPressed ? shifted[digitIndex] : normal[digitIndex];
            }

            // Numpad digits and numpad operators ignore shift.
            if (vKey >= VkNumpad0 && vKey <= VkNumpad9)
            {
                return (char) ('0' + (vKey - VkNumpad0));
            }

            switch (vKey)
            {
                // Space and tab map to characters, so they can appear inside a barcode; Flush
                // trims them only at the ends.
                case VkSpace:
                    return ' ';

                case VkTab:
                    return '\t';

                case VkOemMinus:
                    return shiftPressed ? '_' : '-';

                case VkOemPlus:
                    return shiftPressed ? '+' : '=';

                case VkOem4:
                    return shiftPressed ? '{' : '[';

                case VkOem6:
                    return shiftPressed ? '}' : ']';

                case VkOem5:
                    return shiftPressed ? '|' : '\\';

                case VkOem1:
                    return shiftPressed ? ':' : ';';

                case VkOem7:
                    return shiftPressed ? '"' : '\'';

                case VkOemComma:
                    return shiftPressed ? '<' : ',';

                case VkOemPeriod:
                    return shiftPressed ? '>' : '.';

                case VkOem2:
                    return shiftPressed ? '?' : '/';

                case VkOem3:
                    return shiftPressed ? '~' : '`';

                case VkMultiply:
                    return '*';

                case VkAdd:
                    return '+';

                case VkSubtract:
                    return '-';

                case VkDecimal:
                    return '.';

                case VkDivide:
                    return '/';

                case VkSeparator:
                    return ',';

                default:
                    return null;
            }
        }

        /// <summary>
        /// Registers or unregisters keyboard raw input for the window; on failure it throws
        /// InvalidOperationException with the Win32 error code, which SetLastError on the import
        /// makes readable.
        /// </summary>
        private static void RegisterForRawKeyboardInput(IntPtr targetHwnd, bool isRegister)
        {
            RawInputDevice device = new RawInputDevice
            {
                UsagePage = HidUsagePageGeneric,
                Usage = HidUsageGenericKeyboard,
                Flags = isRegister
                    ? RidevInputSink | RidevDevNotify
                    : RidevRemove,
                Target = isRegister ? targetHwnd : IntPtr.Zero
            };

            bool ok = RegisterRawInputDevices(
                new[] { device },
                1,
                (uint) Marshal.SizeOf(typeof(RawInputDevice)));

            if (!ok)
            {
                int error = Marshal.GetLastWin32Error();
                throw new InvalidOperationException("RegisterRawInputDevices failed: " + error);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterRawInputDevices(
            [In] RawInputDevice[] pRawInputDevices,
            uint uiNumDevices,
            uint cbSize);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetRawInputData(
            IntPtr hRawInput,
            int uiCommand,
            IntPtr pData,
            ref uint pcbSize,
            uint cbSizeHeader);

        [DllImport("user32.dll", EntryPoint = "GetRawInputDeviceInfoA", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern uint GetRawInputDeviceInfo(
            IntPtr hDevice,
            int uiCommand,
            IntPtr pData,
            ref uint pcbSize);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint MapVirtualKey(
            uint uCode,
            uint uMapType);

        /// <summary>
        /// Managed mirror of the input record: the header followed only by the keyboard fields,
        /// which ProcessRawInput reads after checking the header type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RawInput
        {
            public RawInputHeader Header;
            public RawInputData Data;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputData
        {
            public RawKeyboard Keyboard;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputDevice
        {
            public ushort UsagePage;
            public ushort Usage;
            public int Flags;
            public IntPtr Target;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputHeader
        {
            /// <summary>
            /// The IntPtr fields make the header size differ between 32-bit and 64-bit processes,
            /// and Marshal.SizeOf gives the size for the running process, which is what
            /// GetRawInputData expects.
            /// </summary>
            public int Type;
            public int Size;
            public IntPtr Device;
            public IntPtr WParam;
        }

        /// <summary>
        /// Flags holds the break and E0 bits, MakeCode is the scan code used to split Shift, and
        /// VKey is the code normalized before lookup.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RawKeyboard
        {
            public ushort MakeCode;
            public ushort Flags;
            public ushort Reserved;
            public ushort VKey;
            public uint Message;
            public uint ExtraInformation;
        }
    }
}
