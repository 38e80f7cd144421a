using System;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.Localization;
using Telerik.WinControls.UI.Localization;

namespace EnglishRadControlsLocalization
{
    /// <summary>
    /// Color dialog texts that fall back to the resource key when the built-in English text is null
    /// or empty.
    /// </summary>
    public class EnglishColorDialogLocalizationProvider : Telerik.WinControls.UI.ColorDialogLocalizationProvider
    {
        public EnglishColorDialogLocalizationProvider() : base() { }
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            // Built-in English text for this key, which may be null or empty for keys the base
            // provider does not know.
            string str = base.GetLocalizedString(id);
            // Keeps this provider instance reachable until the base lookup has finished.
            GC.KeepAlive(this);
            // A null or empty result is replaced by the key itself, so a label shows the resource
            // name instead of staying blank.
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    // Strings for Telerik Data Grid
    public class EnglishRadGridLocalizationProvider : Telerik.WinControls.UI.Localization.RadGridLocalizationProvider
    {
        /// <summary>
        /// Same rule as the other English providers: the built-in text when there is one, otherwise
        /// the key.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            // Null and empty are treated alike, so the caller never receives an empty label.
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    // http://www.telerik.com/help/winforms/dataengine-customfiltering-filtering-ui.html
    public class EnglishDataFilterLocalizationProvider : Telerik.WinControls.UI.DataFilterLocalizationProvider
    {
        /// <summary>
        /// Filter dialog texts, with the same key fallback.
        /// </summary>
        public EnglishDataFilterLocalizationProvider() : base() { }
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            // An unknown key comes back unchanged.
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    // Labels for GanttChart
    public class EnglishGanttViewLocalizationProvider : GanttViewLocalizationProvider
    {
        /// <summary>
        /// Gantt view texts. A missing or empty built-in text returns the key.
        /// </summary>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    // Labels for PivotTable
    public class EnglishPivotGridViewLocalizationProvider : Telerik.WinControls.UI.PivotGridLocalizationProvider
    {
        /// <summary>
        /// Pivot grid texts, with the same key fallback.
        /// </summary>
        public EnglishPivotGridViewLocalizationProvider() : base() { }
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    // Labels for RadDoc
    public class EnglishRadDockLocalizationProvider : Telerik.WinControls.UI.Localization.RadDockLocalizationProvider
    {
        /// <summary>
        /// Docking texts, with the same key fallback.
        /// </summary>
        public EnglishRadDockLocalizationProvider() : base() { }
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    // Labels for Telerik PrintDialog
    public class EnglishPrintDialogsLocalizationProvider : Telerik.WinControls.UI.PrintDialogsLocalizationProvider
    {
        /// <summary>
        /// Print dialog texts, with the same key fallback.
        /// </summary>
        public EnglishPrintDialogsLocalizationProvider() : base() { }
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    // Labels for Telerik RadMessage
    public class EnglishRadMessageLocalizationProvider : Telerik.WinControls.RadMessageLocalizationProvider
    {
        /// <summary>
        /// Message box texts, with the same key fallback.
        /// </summary>
        public EnglishRadMessageLocalizationProvider() : base() { }
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            // Button and caption keys without built-in text show as their key names.
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    /// <summary>
    /// Page view texts. A missing or empty built-in text returns the key.
    /// </summary>
    public class EnglishRadPageViewLocalizationProvider : Telerik.WinControls.UI.RadPageViewLocalizationProvider
    {
        public EnglishRadPageViewLocalizationProvider() : base() { }
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    /// <summary>
    /// Map control texts, with the same key fallback.
    /// </summary>
    public class EnglishRadMapLocalizationProvider : RadMapLocalizationProvider
    {
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    /// <summary>
    /// PDF viewer texts, with the same key fallback.
    /// </summary>
    public class EnglishPdfViewerLocalizationProvider : Telerik.WinControls.UI.Localization.PdfViewerLocalizationProvider
    {
        public EnglishPdfViewerLocalizationProvider() : base() { }
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
    // Labels for the RaddVirtualGrid
    public class EnglishRadVirtualGridLocalizationProvider : Telerik.WinControls.UI.Localization.RadVirtualGridLocalizationProvider
    {
        /// <summary>
        /// Get specific control label or message text
        /// </summary>
        /// <param name="id">Resource name</param>
        /// <returns>Localized string</returns>
        public override string GetLocalizedString(string id)
        {
            // Virtual grid texts. The fallback keeps column menus and filter texts from being
            // empty.
            string str = base.GetLocalizedString(id);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(str))
            {
                return id;
            }
            else
            {
                return str;
            }
        }
    }
}
