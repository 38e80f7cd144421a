// Stand-in for Telerik UI for WinForms localization providers (Telerik.WinControls.UI and .UI.Localization).
namespace Telerik.WinControls.UI.Localization
{
    /// <summary>
    /// These empty providers add no strings of their own, unlike Telerik's, whose providers
    /// override GetLocalizedString to return each control's default English text.
    /// </summary>
    public class RadGridLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<RadGridLocalizationProvider> { }
    public class RadDockLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<RadDockLocalizationProvider> { }
    public class PdfViewerLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<PdfViewerLocalizationProvider> { }
    public class RadMapLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<RadMapLocalizationProvider> { }
    public class RadVirtualGridLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<RadVirtualGridLocalizationProvider> { }
}

namespace Telerik.WinControls.UI
{
    public class ColorDialogLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<ColorDialogLocalizationProvider> { }
    public class DataFilterLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<DataFilterLocalizationProvider> { }
    public class GanttViewLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<GanttViewLocalizationProvider> { }
    public class PivotGridLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<PivotGridLocalizationProvider> { }
    public class PrintDialogsLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<PrintDialogsLocalizationProvider> { }
    public class RadPageViewLocalizationProvider : Telerik.WinControls.Localization.LocalizationProvider<RadPageViewLocalizationProvider> { }
}
