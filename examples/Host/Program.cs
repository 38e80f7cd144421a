// Stand-in for the native host application: opens a form, embeds the InfoCenter control (and the OMA grids when a call needs them) through the static calls the host makes, then runs host calls read from a file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Host
{
    /// <summary>
    /// Reads a call file and runs each line against static functions of InfoCenterControl or
    /// Module1, found by reflection. Wrapper parameters are filled from the wrappers the host
    /// keeps, and out parameters from buffers it allocates, so a line gives only the remaining
    /// arguments. The form, the two types and the wrapper table are shared by Embed, EnsureWrapper
    /// and RunLine.
    /// </summary>
    internal static unsafe class Program
    {
        /// <summary>
        /// The SCString is built in memory the caller allocates. RunLine destroys each one it built
        /// in its finally block, before that memory is freed.
        /// </summary>
        [DllImport("infrahost")]
        private static extern SCString* SCStringConstructChars(SCString* self, sbyte* psz);

        [DllImport("infrahost")]
        private static extern void SCStringDestroy(SCString* self);

        /// <summary>
        /// Embed uses this to check that the control's native window was moved under the form
        /// before the form adopts it.
        /// </summary>
        [DllImport("infrahost")]
        private static extern IntPtr GetParent(IntPtr child);

        /// <summary>
        /// Layout: the InfoCenter control takes the top half (0,0,1200,400), the data grid the
        /// bottom left (0,400,600,400) and the pivot grid the bottom right (600,400,600,400).
        /// </summary>
        private const int FormWidth = 1200, FormHeight = 800;

        private static Form form;
        private static Type infoCenterType, module1Type;
        // The wrappers the host keeps, by the name of the wrapper type its functions take.
        private static readonly Dictionary<string, IntPtr> wrappers = new Dictionary<string, IntPtr>();

        /// <summary>
        /// Returns 2 without a call file, else 0 even when lines failed. Each line's failure is
        /// printed with its 1-based line number, and the run goes on.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // "--keep" may stand anywhere; the call file is the first other argument, and further
            // arguments are ignored.
            bool keep = args.Contains("--keep");
            string callFile = args.FirstOrDefault(a => a != "--keep");
            if (callFile == null)
            {
                Console.Error.WriteLine("usage: Host.exe [--keep] calls.txt");
                return 2;
            }

            // Without --keep nobody is at the screen: message boxes are printed, and a file dialog takes the next
            // name given by a line `@file "path"` (none given: the dialog is cancelled).
            Telerik.WinControls.ScriptedDialogs.Scripted = !keep;
            form = new Form { Text = "Host", ClientSize = new Size(FormWidth, FormHeight) };
            form.Show();
            // Lets the form's window come up before its handle is passed as the parent of the
            // embedded controls.
            Application.DoEvents();

            // A null type here gives no functions to Functions, so every later line for it reports
            // an unknown function.
            infoCenterType = Type.GetType("InfoCenter.InfoCenterControl, InfoCenter");
            module1Type = Type.GetType("Module1, infraOMA");
            if (infoCenterType == null)
                Console.WriteLine("host: InfoCenter.InfoCenterControl not found");
            if (module1Type == null)
                Console.WriteLine("host: Module1 not found in infraOMA");
            // The InfoCenter control has no create step (null), so its wrapper comes straight from
            // query_control_wrapper.
            if (infoCenterType != null)
                Embed("InfoCenterControlWrapper", infoCenterType, "query_control_wrapper", null, "set_parent", "show_control", "resize_control", "return_hwnd",
                      new Rectangle(0, 0, FormWidth, FormHeight / 2));

            string[] lines = File.ReadAllLines(callFile);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                // Blank and # lines are skipped but still counted in the line numbers that errors
                // report.
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    if (line.StartsWith("@file "))
                    {
                        List<string> tokens;
                        List<bool> quoted;
                        Tokenize(line.Substring(6), out tokens, out quoted);
                        // A line with no path fails on tokens[0]; the catch below prints that as
                        // an error for this line.
                        Telerik.WinControls.ScriptedDialogs.FileNames.Enqueue(tokens[0]);
                        Console.WriteLine("host: the next file dialog answers " + Quote(tokens[0]));
                        continue;
                    }
                    // `@image "path.png"`: the form as it is on the screen now, for panels whose result is only shown.
                    if (line.StartsWith("@image "))
                    {
                        List<string> tokens;
                        List<bool> quoted;
                        Tokenize(line.Substring(7), out tokens, out quoted);
                        form.Refresh();
                        Application.DoEvents();
                        // CopyFromScreen takes the pixels on the screen, so the form is refreshed
                        // and its pending painting run first.
                        using (var image = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                        {
                            using (var g = Graphics.FromImage(image))
                                g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, form.ClientSize);
                            image.Save(tokens[0], System.Drawing.Imaging.ImageFormat.Png);
                        }
                        Console.WriteLine("host: the form drawn into " + Quote(tokens[0]));
                        continue;
                    }
                    RunLine(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("line " + (i + 1) + ": " + line + " -> error: " + ex.Message);
                }
                // Runs after every line, failed ones too, so the controls handle the messages a
                // call produced before the next call.
                Application.DoEvents();
            }

            // With --keep the form stays open until the user closes it; otherwise the run ends at
            // once.
            if (keep)
                Application.Run(form);
            else
                form.Close();
            return 0;
        }

        // Creates a control the way the native host does and adds it to the form once the
        // host stand-in keeps the form as its parent.
        private static bool Embed(string wrapperType, Type type, string queryWrapper, string create, string setParent, string show, string resize, string queryHandle, Rectangle bounds)
        {
            // Calls the functions in the host's order: query the wrapper for the form's handle,
            // create (if named), set the parent, show, resize, query the handle. The wrapper is
            // recorded before create runs. Only an exception gives false; a control that is not
            // found still counts as created.
            try
            {
                IntPtr w = (IntPtr)Call(type, queryWrapper, form.Handle);
                wrappers[wrapperType] = w;
                if (create != null)
                    Call(type, create, w);
                Call(type, setParent, w, form.Handle);
                Call(type, show, w);
                Call(type, resize, w, bounds.Width, bounds.Height);
                IntPtr handle = (IntPtr)Call(type, queryHandle, w);
                Control control = Control.FromHandle(handle);
                // Control.FromHandle finds only managed controls of this process. The form adopts
                // the control only when its native parent is already the form, and places it after
                // adding it.
                if (control != null && GetParent(handle) == form.Handle)
                {
                    form.Controls.Add(control);
                    control.Location = bounds.Location;
                }
                Console.WriteLine("host: " + wrapperType + " created, control " + (control == null ? "not found" : control.GetType().Name) + ", parent " + Hex(GetParent(handle)));
                Application.DoEvents();
                return true;
            }
            catch (Exception ex)
            {
                ex = Unwrap(ex);
                Console.WriteLine("host: " + wrapperType + " not created: " + ex.GetType().Name + ": " + ex.Message);
                return false;
            }
        }

        // Calls a static function whose arguments are already values; pointers are passed and returned as IntPtr.
        private static object Call(Type type, string name, params object[] args)
        {
            // Takes the first overload with as many parameters as arguments and ignores the types.
            // No match throws, and Embed's catch reports it. Pointer arguments are replaced in
            // args itself.
            MethodInfo m = Functions(type, name).First(f => f.GetParameters().Length == args.Length);
            ParameterInfo[] ps = m.GetParameters();
            for (int i = 0; i < args.Length; i++)
                if (ps[i].ParameterType.IsPointer)
                    args[i] = Ptr((void*)(IntPtr)args[i], ps[i].ParameterType);
            object r = m.Invoke(null, args);
            // Pointer results come back as IntPtr, so Embed can cast the wrapper or handle that
            // query_control_wrapper or the handle query returns.
            return r is Pointer ? (IntPtr)Pointer.Unbox(r) : r;
        }

        // A pointer argument for MethodInfo.Invoke: Mono takes it as an IntPtr, .NET Framework as a Pointer.
        private static object Ptr(void* p, Type t)
        {
            return Type.GetType("Mono.Runtime") != null ? (object)(IntPtr)p : Pointer.Box(p, t);
        }

        private static IEnumerable<MethodInfo> Functions(Type type, string name)
        {
            if (type == null)
                return Enumerable.Empty<MethodInfo>();
            // DeclaredOnly leaves out inherited statics; public and non-public functions both
            // count.
            return type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name);
        }

        /// <summary>
        /// Invoke wraps what the function throws in TargetInvocationException, possibly more than
        /// once; this returns the innermost exception.
        /// </summary>
        private static Exception Unwrap(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            return ex;
        }

        /// <summary>
        /// For example DataGridWrapper* gives "DataGridWrapper", the key into wrappers. Such a
        /// parameter never takes a token from the line.
        /// </summary>
        private static string WrapperOf(Type t)
        {
            if (!t.IsPointer)
                return null;
            string n = t.GetElementType().Name;
            return n.EndsWith("Wrapper") ? n : null;
        }

        /// <summary>
        /// A pointer to a primitive, for example int*, is an out parameter. sbyte* is excluded
        /// because it is a string argument.
        /// </summary>
        private static bool IsOut(Type t)
        {
            return t.IsPointer && t.GetElementType().IsPrimitive && t.GetElementType() != typeof(sbyte);
        }

        // Creates the OMA grid whose wrapper a function takes, the first time one is called.
        private static bool EnsureWrapper(string wrapperType)
        {
            if (wrappers.ContainsKey(wrapperType))
                return true;
            if (wrapperType == "DataGridWrapper")
                return Embed(wrapperType, module1Type, "DataGridQueryControlWrapper", "DataGridCreate", "DataGridSetParent", "DataGridShow", "DataGridResize", "DataGridQueryHandle",
                             new Rectangle(0, FormHeight / 2, FormWidth / 2, FormHeight / 2));
            if (wrapperType == "PivotGridWrapper")
                return Embed(wrapperType, module1Type, "PivotGridQueryControlWrapper", "PivotGridCreate", "PivotGridSetParent", "PivotGridShow", "PivotGridResize", "PivotGridQueryHandle",
                             new Rectangle(FormWidth / 2, FormHeight / 2, FormWidth / 2, FormHeight / 2));
            return false;
        }

        /// <summary>
        /// The first token is the function name and the rest are its arguments. The quoted flags
        /// are kept so strings are echoed with quotes and numbers are rejected as strings.
        /// </summary>
        private static void RunLine(string line)
        {
            List<string> tokens;
            List<bool> quoted;
            Tokenize(line, out tokens, out quoted);
            string name = tokens[0];
            tokens.RemoveAt(0);
            quoted.RemoveAt(0);
            string shown = name + "(" + string.Join(", ", tokens.Select((t, i) => quoted[i] ? Quote(t) : t)) + ")";
            // A create line makes the grid again on the host's wrapper and embeds it, as on the first call.
            if ((name == "DataGridCreate" || name == "PivotGridCreate") && tokens.Count == 0)
            {
                // For example "DataGridCreate" becomes "DataGridWrapper". Dropping the record
                // makes EnsureWrapper run Embed again, create included.
                wrappers.Remove(name.Replace("Create", "Wrapper"));
                EnsureWrapper(name.Replace("Create", "Wrapper"));
                return;
            }

            // InfoCenter functions come before Module1 ones, so a name found in both resolves to
            // the InfoCenter one when the counts match.
            List<MethodInfo> candidates = Functions(infoCenterType, name).Concat(Functions(module1Type, name)).ToList();
            if (candidates.Count == 0)
            {
                Console.WriteLine(shown + " -> error: unknown function");
                return;
            }
            // An overload matches when its count of line-given parameters equals the token count.
            // For example, (DataGridWrapper*, int, sbyte*, sbyte*) takes 3 tokens. The first match
            // wins and types are not compared.
            MethodInfo method = candidates.FirstOrDefault(m => m.GetParameters().Count(p => WrapperOf(p.ParameterType) == null && !IsOut(p.ParameterType)) == tokens.Count);
            if (method == null)
            {
                // Lists each distinct count the overloads take, for example "takes 1 or 2".
                Console.WriteLine(shown + " -> error: wrong number of arguments (takes " +
                                  string.Join(" or ", candidates.Select(m => m.GetParameters().Count(p => WrapperOf(p.ParameterType) == null && !IsOut(p.ParameterType)).ToString()).Distinct()) + ")");
                return;
            }

            ParameterInfo[] ps = method.GetParameters();
            object[] args = new object[ps.Length];
            var buffers = new List<IntPtr>();
            var scstrings = new List<IntPtr>();
            // buffers holds all native memory to free, scstrings the SCStrings to destroy first,
            // and outs maps a parameter's index to its buffer for printing.
            var outs = new Dictionary<int, IntPtr>();
            try
            {
                int next = 0;
                for (int i = 0; i < ps.Length; i++)
                {
                    Type t = ps[i].ParameterType;
                    string wrapper = WrapperOf(t);
                    if (wrapper != null)
                    {
                        if (!EnsureWrapper(wrapper))
                        {
                            Console.WriteLine(shown + " -> error: no " + wrapper);
                            return;
                        }
                        // Every call with this wrapper type gets the same wrapper pointer.
                        args[i] = Ptr((void*)wrappers[wrapper], t);
                    }
                    else if (IsOut(t))
                    {
                        // 8 bytes hold the widest primitive (long, double). Zeroing makes a value
                        // the function never writes read as 0.
                        IntPtr p = Marshal.AllocHGlobal(8);
                        Marshal.WriteInt64(p, 0);
                        buffers.Add(p);
                        outs[i] = p;
                        args[i] = Ptr((void*)p, t);
                    }
                    else
                    {
                        string error;
                        // next counts tokens apart from i, because wrapper and out parameters take
                        // none. The overload choice guarantees a token for each remaining
                        // parameter.
                        args[i] = Convert(tokens[next], quoted[next], t, buffers, scstrings, out error);
                        if (error != null)
                        {
                            Console.WriteLine(shown + " -> error: argument " + (next + 1) + " (" + ps[i].Name + "): " + error);
                            return;
                        }
                        next++;
                    }
                }

                object result;
                try
                {
                    // An exception from the function ends the line after printing; the finally
                    // block still frees everything.
                    result = method.Invoke(null, args);
                }
                catch (Exception ex)
                {
                    ex = Unwrap(ex);
                    Console.WriteLine(shown + " -> exception " + ex.GetType().Name + ": " + ex.Message);
                    return;
                }
                // Prints, for example, name(1, "x") -> 0, nColumn=2: the result, then each out
                // parameter by name.
                var sb = new StringBuilder(shown + " -> ");
                sb.Append(method.ReturnType == typeof(void) ? "void" : Show(result));
                foreach (var o in outs)
                    sb.Append(", " + ps[o.Key].Name + "=" + ReadOut(o.Value, ps[o.Key].ParameterType.GetElementType()));
                Console.WriteLine(sb.ToString());
            }
            finally
            {
                // SCStrings are destroyed before any buffer is freed, because their storage and
                // their text are among those buffers. This runs on every early return too.
                foreach (IntPtr s in scstrings)
                    SCStringDestroy((SCString*)s);
                foreach (IntPtr p in buffers)
                    Marshal.FreeHGlobal(p);
            }
        }

        /// <summary>
        /// A string parameter takes the token as it is. sbyte* and SCString* take a UTF-8 copy even
        /// when the token is unquoted, so 12 can be passed as text. Quoted text for any other type
        /// is an error.
        /// </summary>
        private static object Convert(string text, bool quoted, Type t, List<IntPtr> buffers, List<IntPtr> scstrings, out string error)
        {
            error = null;
            if (t == typeof(string))
                return text;
            if (t == typeof(sbyte*) || t == typeof(SCString*))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                IntPtr p = Marshal.AllocHGlobal(bytes.Length + 1);
                Marshal.Copy(bytes, 0, p, bytes.Length);
                // Writes the terminating zero after the bytes, which the extra byte allocated
                // above leaves room for.
                Marshal.WriteByte(p, bytes.Length, 0);
                buffers.Add(p);
                if (t == typeof(sbyte*))
                    return Ptr((void*)p, t);
                // The SCString's storage is allocated here and built in place from p. Both stay
                // allocated until RunLine's finally block.
                IntPtr s = Marshal.AllocHGlobal(sizeof(SCString));
                buffers.Add(s);
                SCStringConstructChars((SCString*)s, (sbyte*)p);
                scstrings.Add(s);
                return Ptr((void*)s, t);
            }
            if (quoted)
            {
                error = "\"" + text + "\" is a string, " + t.Name + " expected";
                return null;
            }
            if (t == typeof(bool))
            {
                // Accepts 1/0 or true/false in any case; anything else is an error.
                if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase))
                    return true;
                if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase))
                    return false;
                error = "'" + text + "' is not a bool";
                return null;
            }
            if (t == typeof(float) || t == typeof(double))
            {
                double d;
                // Parsed in the invariant culture, so "1.5" works in any locale; a float is
                // narrowed from the double.
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    error = "'" + text + "' is not a number";
                    return null;
                }
                return t == typeof(float) ? (object)(float)d : d;
            }
            if (t == typeof(IntPtr) || t.IsPointer)
            {
                long v = 0;
                // The word hwnd stands for the form's handle. Other numbers are decimal or 0x hex,
                // so 0 gives a null pointer.
                if (text == "hwnd")
                    v = (long)form.Handle;
                else if (!ParseInteger(text, out v))
                {
                    error = "'" + text + "' is not a handle or pointer (a number or hwnd)";
                    return null;
                }
                return t == typeof(IntPtr) ? (object)new IntPtr(v) : Ptr((void*)v, t);
            }
            if (t.IsPrimitive && t != typeof(char))
            {
                long v;
                if (!ParseInteger(text, out v))
                {
                    error = "'" + text + "' is not a number";
                    return null;
                }
                try
                {
                    // Colours and flags may be written in hex beyond the signed range.
                    if (t == typeof(int) && v > int.MaxValue && v <= uint.MaxValue)
                        return unchecked((int)(uint)v);
                    // ChangeType is checked: 300 for a byte throws OverflowException and becomes
                    // an error. The case above turns 0xFFFFFFFF (4294967295) into -1 for an int.
                    return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    error = "'" + text + "' is out of range for " + t.Name;
                    return null;
                }
            }
            // Reached for char and any non-primitive value type.
            error = "parameter type " + t.Name + " is not supported";
            return null;
        }

        /// <summary>
        /// After "0x" only hex digits are allowed, so "-0x1" fails, while 0x80000000 gives
        /// 2147483648 in the long. Decimal text may carry a sign.
        /// </summary>
        private static bool ParseInteger(string text, out long v)
        {
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v);
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
        }

        /// <summary>
        /// Reads the buffer by the out parameter's element type. uint and ushort reinterpret the
        /// signed read, and bool shows its byte as 0 or 1. Other types show all 8 bytes as hex.
        /// </summary>
        private static string ReadOut(IntPtr p, Type t)
        {
            if (t == typeof(int)) return Marshal.ReadInt32(p).ToString();
            if (t == typeof(uint)) return ((uint)Marshal.ReadInt32(p)).ToString();
            if (t == typeof(short)) return Marshal.ReadInt16(p).ToString();
            if (t == typeof(ushort)) return ((ushort)Marshal.ReadInt16(p)).ToString();
            if (t == typeof(bool) || t == typeof(byte)) return Marshal.ReadByte(p).ToString();
            if (t == typeof(long)) return Marshal.ReadInt64(p).ToString();
            if (t == typeof(double)) return BitConverter.Int64BitsToDouble(Marshal.ReadInt64(p)).ToString(CultureInfo.InvariantCulture);
            // A float is in the first 4 bytes of the buffer.
            if (t == typeof(float)) return (*(float*)p).ToString(CultureInfo.InvariantCulture);
            return Hex((IntPtr)Marshal.ReadInt64(p));
        }

        /// <summary>
        /// Pointers and IntPtr print as hex, strings quoted and escaped, and numbers in the
        /// invariant culture so they read back as line arguments.
        /// </summary>
        private static string Show(object value)
        {
            if (value == null)
                return "null";
            if (value is Pointer)
                return Hex((IntPtr)Pointer.Unbox(value));
            if (value is IntPtr)
                return Hex((IntPtr)value);
            if (value is string)
                return Quote((string)value);
            if (value is IFormattable)
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        private static string Quote(string s)
        {
            // Backslashes are escaped before quotes so Tokenize reads the text back unchanged: a"b
            // becomes "a\"b".
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Hex(IntPtr p)
        {
            // Lowercase without padding: 255 gives 0xff, and a negative value shows all 16 digits.
            return "0x" + p.ToInt64().ToString("x");
        }

        // A call line: the function's name, then its arguments separated by blanks or commas;
        // "..." is a string (\" and \\ inside), anything else a number or the word hwnd.
        private static void Tokenize(string line, out List<string> tokens, out List<bool> quoted)
        {
            tokens = new List<string>();
            quoted = new List<bool>();
            int i = 0;
            // Runs of blanks and commas count as one separator, so f 1,,2 gives f, 1, 2. "" gives
            // an empty token, and a quote inside an unquoted token is kept as a character.
            while (i < line.Length)
            {
                char c = line[i];
                if (char.IsWhiteSpace(c) || c == ',')
                {
                    i++;
                    continue;
                }
                var sb = new StringBuilder();
                if (c == '"')
                {
                    i++;
                    while (i < line.Length && line[i] != '"')
                    {
                        // A backslash takes the next character literally. A backslash as the last
                        // character is kept and leaves the string unterminated.
                        if (line[i] == '\\' && i + 1 < line.Length)
                            i++;
                        sb.Append(line[i++]);
                    }
                    // The FormatException is caught by Main's loop and printed for the line.
                    if (i >= line.Length)
                        throw new FormatException("unterminated string");
                    i++;
                    tokens.Add(sb.ToString());
                    quoted.Add(true);
                }
                else
                {
                    while (i < line.Length && !char.IsWhiteSpace(line[i]) && line[i] != ',')
                        sb.Append(line[i++]);
                    tokens.Add(sb.ToString());
                    quoted.Add(false);
                }
            }
        }
    }
}
