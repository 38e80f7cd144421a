/*
 * Pivot field list visual item that reaches its base class's drop-down button. Each time that
 * button's menu opens, it replaces the text of plain menu items with the pivot grid localization
 * provider's string for that text.
 */
using System.Reflection;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.Localization;
using System.Windows.Forms;
using Telerik.WinControls.UI.PivotFieldList;
using Telerik.WinControls.UI;
using System.ComponentModel;

namespace InfoCenter
{
    public class MyPivotFieldListVisualItem : Telerik.WinControls.UI.PivotFieldListVisualItem
    {
        public MyPivotFieldListVisualItem(FieldListViewModel viewModel) : base(viewModel)
        {
 
        }

        protected override void CreateChildElements()
        {
            base.CreateChildElements();

            CommandBarDropDownButton btn;
            // The button is a non-public instance field named "button" on the direct base type. It
            // is read by reflection after the base has created its children.
            var fi = base.GetType().BaseType.GetField("button", System.Reflection.BindingFlags.NonPublic | BindingFlags.Instance);
            btn = fi.GetValue(this) as CommandBarDropDownButton;
            if (btn != null)
            {
                btn.DropDownMenu.PopupOpening += DropDownMenu_PopupOpening;
            }
        }
        private void DropDownMenu_PopupOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only items whose exact type is RadMenuItem are relabelled, so subclasses are
            // skipped. The current text serves as the lookup ID, and an empty result leaves the
            // text as it was.
            foreach (RadItem m in ((RadDropDownMenu)sender).Items)
            {
                if (m.GetType() == typeof(RadMenuItem) && Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.PivotGridLocalizationProvider>.CurrentProvider != null)
                {
                    string strLocalized = Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.PivotGridLocalizationProvider>.CurrentProvider.GetLocalizedString(m.Text);
                    if (strLocalized != "")
                        m.Text = strLocalized;
                }

            }
        }


    }
}
