/*
 * Extends the Telerik pivot grid context menu with application commands, each of which forwards to
 * a PivotControl passed in at construction. Each time the menu adjusts to its context, the base
 * items are built first. Print, copy, document, send and an export submenu are then placed at the
 * top, and field-list, chart and settings entries are appended at the bottom. The chart submenu
 * appears only when the menu opens on a pivot cell, and its check marks reflect the control's
 * current chart state. Finally, the base "Reload Data" entry is replaced by one that refills the
 * control.
 */
using System;
using Telerik.WinControls.UI;

namespace InfoCenter
{
    public class MyPivotGridContextMenu : PivotGridContextMenu
    {
        /// <summary>
        /// Target of every handler in this menu; assigned once in the constructor and never
        /// replaced.
        /// </summary>
        private PivotControl my_pivotControl;

        public MyPivotGridContextMenu(RadPivotGridElement pivotGridElement, PivotControl pivotControl) : base(pivotGridElement)
        {
            my_pivotControl = pivotControl;
        }

        /// <summary>
        /// The base call must come first: the items it builds are what the new entries are placed
        /// around, and the final loop searches them for the reload entry.
        /// </summary>
        protected override void AdjustItemsForContext()
        {
            base.AdjustItemsForContext();

            RadMenuSeparatorItem seperator1 = new RadMenuSeparatorItem();
            // Every top entry is inserted at index 0, so later inserts push earlier ones down. The
            // final order from the top is Print, Copy all, Create document, Send, Export, then
            // this separator, then the base items.
            this.Items.Insert(0, seperator1);

            // The Export entry gets no Click handler; it serves only as the parent of the format
            // entries added below.
            RadMenuItem exportItem = new RadMenuItem();
            exportItem.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Ex&port");
            this.Items.Insert(0, exportItem);

            RadMenuItem menuSend = new RadMenuItem();
            menuSend.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("&Send...");
            menuSend.Click += menuMailDoc;
            this.Items.Insert(0, menuSend);

            RadMenuItem menuCreateDoc = new RadMenuItem();
            menuCreateDoc.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Create &document...");
            menuCreateDoc.Click += this.menuCreateDoc;
            this.Items.Insert(0, menuCreateDoc);

            RadMenuItem menuClipboard = new RadMenuItem();
            menuClipboard.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Copy &all");
            menuClipboard.Click += this.menuClipboard;
            this.Items.Insert(0, menuClipboard);

            RadMenuItem menuPrint = new RadMenuItem();
            menuPrint.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("&Print...");
            menuPrint.Click += this.menuPrint;
            this.Items.Insert(0, menuPrint);

            RadMenuItem menuExportPDF = new RadMenuItem();
            menuExportPDF.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("&PDF...");
            menuExportPDF.Click += this.menuExportPDF;
            // Format entries use Add, so they appear in the order written: PDF, xlsx, xml, csv,
            // HTML.
            exportItem.Items.Add(menuExportPDF);

            RadMenuItem menuExport = new RadMenuItem();
            menuExport.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Excel (&xlsx)...");
            menuExport.Click += menuExportXLSX;
            exportItem.Items.Add(menuExport);

            RadMenuItem menuExport3 = new RadMenuItem();
            menuExport3.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("&Excel (x&ml)...");
            menuExport3.Click += menuExportXML;
            exportItem.Items.Add(menuExport3);

            RadMenuItem menuExport5 = new RadMenuItem();
            menuExport5.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Excel (&csv)...");
            menuExport5.Click += menuExportCSV;
            exportItem.Items.Add(menuExport5);

            RadMenuItem menuExport4 = new RadMenuItem();
            menuExport4.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("&HTML...");
            menuExport4.Click += menuExportHTML;
            exportItem.Items.Add(menuExport4);

            RadMenuSeparatorItem seperator3 = new RadMenuSeparatorItem();
            // Everything from here on is appended after the base items, in the order written.
            this.Items.Add(seperator3);

            RadMenuItem fieldListSetting = new RadMenuItem();
            fieldListSetting.CheckOnClick = true;
            // The check state starts from the control's current FieldListVisible value, so the
            // menu shows the real state when it opens; CheckOnClick flips it and
            // showFieldList_Toggled writes it back.
            fieldListSetting.IsChecked = my_pivotControl.FieldListVisible;
            fieldListSetting.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Fields and Aggregates");
            fieldListSetting.ToggleStateChanged += new StateChangedEventHandler(showFieldList_Toggled);
            this.Items.Add(fieldListSetting);

            // This is an exact type comparison, so a context whose type derives from
            // PivotCellElement does not get the chart submenu.
            if (this.Context.GetType() == typeof(PivotCellElement))
            {
                RadMenuItem itemDiagram = new RadMenuItem();
                itemDiagram.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Diagram");

                RadMenuItem chartMenuItemDisplay = new RadMenuItem();
                chartMenuItemDisplay.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("without");
                chartMenuItemDisplay.CheckOnClick = true;
                // The three entries model one choice and are checked by disjoint conditions, so
                // exactly one starts checked. For example, if a chart is shown and
                // ChartSelectionOnly is false, only "whole section" is checked.
                chartMenuItemDisplay.IsChecked = (!my_pivotControl.HasChart()) ? true : false;
                chartMenuItemDisplay.ToggleStateChanged += new StateChangedEventHandler(chartMenuItemDisplay_Toggled);

                RadMenuItem chartMenuItemSelection = new RadMenuItem();
                chartMenuItemSelection.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("selected only");
                chartMenuItemSelection.CheckOnClick = true;
                chartMenuItemSelection.IsChecked = (my_pivotControl.HasChart() && my_pivotControl.ChartSelectionOnly) ? true : false;
                chartMenuItemSelection.ToggleStateChanged += new StateChangedEventHandler(chartMenuItemSelection_Toggled);

                RadMenuItem chartMenuItemAll = new RadMenuItem();
                chartMenuItemAll.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("whole section");
                chartMenuItemAll.CheckOnClick = true;
                chartMenuItemAll.IsChecked = (my_pivotControl.HasChart() && !my_pivotControl.ChartSelectionOnly) ? true : false;
                chartMenuItemAll.ToggleStateChanged += new StateChangedEventHandler(chartMenuItemAll_Toggled);

                itemDiagram.Items.Add(chartMenuItemDisplay);
                itemDiagram.Items.Add(chartMenuItemSelection);
                itemDiagram.Items.Add(chartMenuItemAll);
                this.Items.Add(itemDiagram);
            }

            RadMenuSeparatorItem seperator2 = new RadMenuSeparatorItem();
            this.Items.Add(seperator2);

            RadMenuItem settingsItem = new RadMenuItem();
            settingsItem.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Se&ttings");
            this.Items.Add(settingsItem);

            RadMenuItem menuSettingsSave = new RadMenuItem();
            menuSettingsSave.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("&save...");
            menuSettingsSave.Click += this.menuSettingsSave;
            settingsItem.Items.Add(menuSettingsSave);

            RadMenuItem menuSettingsLoad = new RadMenuItem();
            menuSettingsLoad.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("&load...");
            menuSettingsLoad.Click += this.menuSettingsLoad;
            settingsItem.Items.Add(menuSettingsLoad);

            // Only items whose exact type is RadMenuItem are inspected, so separators and other
            // item types are skipped. Matching relies on the base entry's text equalling the
            // localized "Reload Data" string from the same provider.
            foreach (Object item in this.Items)
            {
                if (item.GetType() != typeof(RadMenuItem)) continue;

                if (((RadMenuItem)item).Text == PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("Reload Data"))
                {
                    RadMenuItem menuRefreshData = new RadMenuItem();
                    menuRefreshData.Text = PivotGridLocalizationProvider.CurrentProvider.GetLocalizedString("&Refresh data");
                    menuRefreshData.Click += this.menuRefreshData;
                    // The index is read before removal so the replacement takes the original
                    // entry's position; the break ends the loop right after the collection is
                    // changed, so at most one entry is replaced.
                    int index = this.Items.IndexOf((RadMenuItem)item);
                    this.Items.Remove((RadMenuItem)item);
                    this.Items.Insert(index, menuRefreshData);
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors the toggle both ways: On shows the field list, any other state hides it.
        /// </summary>
        private void showFieldList_Toggled(object sender, StateChangedEventArgs e)
        {
            if (e.ToggleState == Telerik.WinControls.Enumerations.ToggleState.On)
            {
                my_pivotControl.FieldListVisible = true;
            }
            else
            {
                my_pivotControl.FieldListVisible = false;
            }
        }

        /// <summary>
        /// Only the On transition acts. Unchecking "without" does nothing, so a chart appears only
        /// when one of the other two entries is chosen.
        /// </summary>
        private void chartMenuItemDisplay_Toggled(object sender, StateChangedEventArgs e)
        {
            if (e.ToggleState == Telerik.WinControls.Enumerations.ToggleState.On)
            {
                my_pivotControl.HideChart();
            }
        }

        /// <summary>
        /// Shows the chart first if none exists, then limits it to the selection. Choosing this
        /// entry while "without" is active therefore both shows the chart and sets its scope in one
        /// step.
        /// </summary>
        private void chartMenuItemSelection_Toggled(object sender, StateChangedEventArgs e)
        {
            if (e.ToggleState == Telerik.WinControls.Enumerations.ToggleState.On)
            {
                if (!my_pivotControl.HasChart())
                {
                    my_pivotControl.ShowChart();
                }
                my_pivotControl.ChartSelectionOnly = true;
            }
        }

        /// <summary>
        /// Same as the selection handler, but sets the chart to cover the whole section instead of
        /// only the selected cells.
        /// </summary>
        private void chartMenuItemAll_Toggled(object sender, StateChangedEventArgs e)
        {
            if (e.ToggleState == Telerik.WinControls.Enumerations.ToggleState.On)
            {
                if (!my_pivotControl.HasChart())
                {
                    my_pivotControl.ShowChart();
                }
                my_pivotControl.ChartSelectionOnly = false;
            }
        }


        /// <summary>
        /// This and the following handlers are one-line delegations with no checks of their own;
        /// any validation or error handling happens inside the PivotControl methods.
        /// </summary>
        private void menuPrint(object sender, EventArgs e)
        {
            my_pivotControl.Print();
        }

        private void menuCreateDoc(object sender, EventArgs e)
        {
            my_pivotControl.CreateDoc();
        }

        private void menuMailDoc(object sender, EventArgs e)
        {
            my_pivotControl.MailDoc();
        }

        private void menuClipboard(object sender, EventArgs e)
        {
            my_pivotControl.Clipboard();
        }

        private void menuExportPDF(object sender, EventArgs e)
        {
            my_pivotControl.ExportPDF();
        }

        private void menuExportXLSX(object sender, EventArgs e)
        {
            my_pivotControl.ExportXLSX();
        }

        private void menuExportXML(object sender, EventArgs e)
        {
            my_pivotControl.ExportXML();
        }

        private void menuExportCSV(object sender, EventArgs e)
        {
            my_pivotControl.ExportCSV();
        }

        private void menuExportHTML(object sender, EventArgs e)
        {
            my_pivotControl.ExportHTML();
        }

        /// <summary>
        /// Saving and loading are reached only through the Settings submenu.
        /// </summary>
        private void menuSettingsSave(object sender, EventArgs e)
        {
            my_pivotControl.SettingsSave();
        }

        private void menuSettingsLoad(object sender, EventArgs e)
        {
            my_pivotControl.SettingsLoad();
        }

        /// <summary>
        /// Bound to the entry that replaces the base "Reload Data", so refreshing goes through the
        /// control's own fill method instead of the grid's built-in reload.
        /// </summary>
        private void menuRefreshData(object sender, EventArgs e)
        {
            my_pivotControl.fill();
        }
    }
}
