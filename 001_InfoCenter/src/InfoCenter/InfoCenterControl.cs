/*
 * Exposes a flat, pointer-based static API through which code holding native-layout structs can
 * drive managed infoCenterControl instances. InfoCenterControlObj keeps the control as the IntPtr
 * form of a GCHandle, and InfoCenterControlWrapper points at that object and also holds a parent
 * window and a sizing flag. The required order is: init_control_obj allocates an empty handle,
 * reset_control_obj puts a control into it, and then each other entry point resolves the control
 * through GetControl and forwards the call. Before a control is stored, those entry points do
 * nothing and return 0, -1 or IntPtr.Zero. Window reparenting goes through the user32 SetParent
 * call.
 */
using System;
using System.Runtime.InteropServices;

namespace InfoCenter
{
    /// <summary>
    /// C# pointers may only point at unmanaged types, so this struct holds the control as the
    /// IntPtr form of a GCHandle instead of as an object reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InfoCenterControlObj
    {
        /// <summary>
        /// Zero until init_control_obj runs. After that it holds a GCHandle.ToIntPtr value, which
        /// must be turned back with GCHandle.FromIntPtr and is not a window handle.
        /// </summary>
        public IntPtr hControl;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct InfoCenterControlWrapper
    {
        /// <summary>
        /// May be null, and GetControl treats a null here as "no control".
        /// </summary>
        public InfoCenterControlObj* pControl;
        /// <summary>
        /// Written here only by set_parent and read back unchanged by queryParent.
        /// </summary>
        public IntPtr hwndParent;
        /// <summary>
        /// Within this class it is 1 only while resize_control assigns Width and Height, and 0
        /// otherwise.
        /// </summary>
        public sbyte nWidthHeightSet;
    }

    public static unsafe class InfoCenterControl
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>
        /// Allocates a normal GCHandle whose target is null and stores its IntPtr form in
        /// caller-owned storage. The same pointer is returned so the call can be chained.
        /// </summary>
        public static InfoCenterControlObj* init_control_obj(InfoCenterControlObj* obj)
        {
            obj->hControl = GCHandle.ToIntPtr(GCHandle.Alloc(null));
            return obj;
        }

        /// <summary>
        /// If newControl differs from the current target, the old control is disposed before the
        /// target is replaced, so the object owns its control. Passing null disposes the current
        /// control and leaves the object empty, which turns every wrapper call into a no-op.
        /// Passing the same instance changes nothing. FromIntPtr needs the value set by
        /// init_control_obj, so that call must come first.
        /// </summary>
        public static void reset_control_obj(InfoCenterControlObj* obj, infoCenterControl newControl)
        {
            GCHandle handle = GCHandle.FromIntPtr(obj->hControl);
            infoCenterControl current = (infoCenterControl)handle.Target;
            if (current != newControl)
            {
                if (current != null)
                    ((IDisposable)current).Dispose();
                handle.Target = newControl;
            }
        }

        /// <summary>
        /// Resolves in two steps: a null pControl gives null, and otherwise the handle's target is
        /// returned, which stays null until reset_control_obj stores one. Every instance entry
        /// point below relies on this null to skip its work. The wrapper pointer itself is
        /// dereferenced, so it must not be null.
        /// </summary>
        private static infoCenterControl GetControl(InfoCenterControlWrapper* w)
        {
            InfoCenterControlObj* obj = w->pControl;
            if (obj == null)
                return null;
            return (infoCenterControl)GCHandle.FromIntPtr(obj->hControl).Target;
        }

        /// <summary>
        /// Needs no wrapper or stored control and forwards straight to a static member of
        /// infoCenterControl, as set_ui_folder below does too.
        /// </summary>
        public static InfoCenterControlWrapper* query_control_wrapper(IntPtr hwndParent)
        {
            return infoCenterControl.query_control_wrapper(hwndParent);
        }

        public static void set_ui_folder(sbyte* pszFolder)
        {
            infoCenterControl.set_ui_folder(pszFolder);
        }

        public static void load_settings(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.load_settings();
        }

        public static void show_control(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.Show();
        }

        /// <summary>
        /// Width is assigned before Height, so two separate size changes happen, and the flag is 1
        /// during both. Neither the flag nor the size is touched when no control exists.
        /// </summary>
        public static void resize_control(InfoCenterControlWrapper *w, int nWidth, int nHeight)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
            {
                w->nWidthHeightSet = 1;
                ic.Width = nWidth;
                ic.Height = nHeight;
                w->nWidthHeightSet = 0;
            }
        }

        public static void app_minimized(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.app_minimized();
        }

        public static void app_restored(InfoCenterControlWrapper* w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.app_restored();
        }
        public static void app_closing(InfoCenterControlWrapper* w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.app_closing();
        }

        /// <summary>
        /// Returns the window handle of the control's first child, not of the control itself
        /// (return_hwnd gives that one). Controls[0] is indexed without a count check, so the
        /// control must have at least one child.
        /// </summary>
        public static IntPtr return_control(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.Controls[0].Handle;
            return IntPtr.Zero;
        }

        public static IntPtr return_hwnd(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.Handle;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Stores the parent in the wrapper first so queryParent reflects it, lets the control
        /// register it, and then reparents the windows. SetParent results are ignored. With no
        /// control, nothing is stored or changed.
        /// </summary>
        public static void set_parent(InfoCenterControlWrapper *w, IntPtr hwndParent)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
            {
                w->hwndParent = hwndParent;
                ic.register_parent(hwndParent);
                SetParent(ic.Handle, w->hwndParent);
                // The first child gets the same parent as the control, so afterwards its window
                // sits beside the control's window rather than inside it.
                SetParent(ic.Controls[0].Handle, w->hwndParent);
            }
        }

        /// <summary>
        /// Unlike the other entry points this reads the wrapper directly without looking up a
        /// control. It returns whatever set_parent last stored, or the field's initial value if
        /// set_parent was never called.
        /// </summary>
        public static IntPtr queryParent(InfoCenterControlWrapper *w)
        {
            return w->hwndParent;
        }

        public static void set_name(InfoCenterControlWrapper *w, sbyte * pszText)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.set_name(pszText);
        }

        public static void load_from_server(InfoCenterControlWrapper* w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.load_from_server();
        }

        /// <summary>
        /// The text is copied into a managed string here, whereas set_name hands the raw pointer
        /// on.
        /// </summary>
        public static void set_window_title(InfoCenterControlWrapper *w, sbyte *pszText)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.set_window_title(new string (pszText));
        }

        public static void add_action_button(InfoCenterControlWrapper *w, 
                                                    sbyte *pszGroup,
                                                    sbyte* pszGroupImg,
                                                    sbyte *pszText,
                                                    sbyte *pszBtnImg,
                                                    sbyte *pszActionType,
                                                    sbyte *pszActionID)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.add_action_button(pszGroup, pszGroupImg, pszText, pszBtnImg, pszActionType, pszActionID);
        }

        /// <summary>
        /// The first and last arguments are fixed to null. Both pointers are read as
        /// null-terminated strings, and a null pointer becomes an empty string.
        /// </summary>
        public static void add_data_control(InfoCenterControlWrapper *w,
                                    sbyte *pszType,
                                    sbyte *pszActionID)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.add_data_control(null, new string (pszType), new string (pszActionID), null);
        }

        /// <summary>
        /// Reads a C-style integer flag: any nonzero value, for example 1 or -1, locks the control,
        /// and only 0 unlocks it.
        /// </summary>
        public static void setLocked (InfoCenterControlWrapper *w, int blLocked)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
            {
                if(blLocked != 0)
                    ic.Locked = true;
                else
                    ic.Locked = false;
            }
        }

        public static void reset(InfoCenterControlWrapper* w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.reset();
        }
        public static void set_connection_string(InfoCenterControlWrapper *w, sbyte* pszConnectionString)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.set_connection_string(pszConnectionString);
        }

        public static void set_sqlcommand(InfoCenterControlWrapper *w, sbyte* pszCommand)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.set_sqlcommand(pszCommand);
        }

        /// <summary>
        /// Returns 0 when no control exists, the same as add_series, set_series_property,
        /// add_element, set_element_property and bind_element below. A caller cannot tell that 0
        /// apart from a 0 returned by the control.
        /// </summary>
        public static int fill(InfoCenterControlWrapper* w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.fill();
            return 0;
        }

        public static int add_series (InfoCenterControlWrapper *w, 
                                    sbyte* pszSeries,
                                    sbyte* pszType,
                                    sbyte* pszCommand,
                                    sbyte* pszArea,
                                    sbyte* pszLegend)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.add_series(pszSeries, pszType, pszCommand, pszArea, pszLegend);
            return 0;
        }

        public static int set_series_property(InfoCenterControlWrapper *w,
                                    sbyte* pszSeries,
                                    sbyte* pszKey,
                                    sbyte* pszValue)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.set_series_property(pszSeries, pszKey, pszValue);
            return 0;
        }
        public static int add_element (InfoCenterControlWrapper *w, sbyte* pszElementName, sbyte* pszType)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.add_element(new string (pszElementName), new string (pszType));
            return 0;
        }

        /// <summary>
        /// This overload takes four pointers and sets a key on the named element through the
        /// three-argument set_property.
        /// </summary>
        public static int set_element_property(InfoCenterControlWrapper *w, sbyte* pszElementName, sbyte* pszKey, sbyte *pszValue)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.set_property(pszElementName, pszKey, pszValue);
            return 0;
        }

        /// <summary>
        /// This overload takes three pointers and calls set_property with only key and value,
        /// without naming an element.
        /// </summary>
        public static int set_element_property(InfoCenterControlWrapper *w, sbyte* pszKey, sbyte *pszValue)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.set_property(pszKey, pszValue);
            return 0;
        }

        public static int bind_element(InfoCenterControlWrapper *w, sbyte *pszElementName)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.bind_element(pszElementName);
            return 0;
        }

        /// <summary>
        /// This and the following current_panel_* calls each forward to the method of the same
        /// name, and with no control they silently do nothing.
        /// </summary>
        public static void current_panel_print(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_print();
        }

        public static void current_panel_export_pdf(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_export_pdf();
        }

        public static void current_panel_export_xlsx(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_export_xlsx();
        }

        public static void current_panel_export_xml(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_export_xml();
        }

        public static void current_panel_export_csv(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_export_csv();
        }

        public static void current_panel_export_html(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_export_html();
        }

        public static void current_panel_mail_doc(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_mail_doc();
        }

        public static void current_panel_create_doc(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_create_doc();
        }

        public static void current_panel_clipboard(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_clipboard();
        }

        public static void refresh_current_panel(InfoCenterControlWrapper* w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.refresh_current_panel();
        }
        public static void current_panel_settings_save(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_settings_save();
        }

        public static void current_panel_settings_load(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.current_panel_settings_load();
        }

        public static int grid_query_selected_row(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.grid_query_selected_row();
            return 0;
        }

        /// <summary>
        /// Passes the buffer of scsID instead of the SCString itself. scsID is dereferenced only
        /// when a control exists.
        /// </summary>
        public static int grid_query_selected_row(InfoCenterControlWrapper *w, SCString *scsID)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.grid_query_selected_row(scsID->GetBuffer());
            return 0;
        }

        /// <summary>
        /// Returns -1 rather than 0 when no control exists, so the result cannot be mistaken for
        /// row index 0. query_drop_target_row_index does the same.
        /// </summary>
        public static int query_drag_source_row_index(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.query_drag_source_row_index();
            return -1;
        }

        public static int query_drop_target_row_index(InfoCenterControlWrapper *w)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                return ic.query_drop_target_row_index();
            return -1;
        }

        /// <summary>
        /// The three SCString buffers are copied into managed strings in argument order before
        /// ShowDesktopAlert runs. They are dereferenced only when a control exists.
        /// </summary>
        public static void show_alert(InfoCenterControlWrapper *w, SCString *scsTitle, SCString *scsText, SCString *scsType)
        {
            infoCenterControl ic = GetControl(w);
            if (ic != null)
                ic.ShowDesktopAlert(new string (scsTitle->GetBuffer ()),
                                    new string (scsText->GetBuffer ()),
                                    new string (scsType->GetBuffer ()));
        }
    }
}
