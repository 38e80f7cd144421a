// Stand-in for Telerik RadRichTextEditor, its ribbon bar, ruler, dialogs, file dialogs and localization provider: the editor holds the document given it and shows and prints its text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Telerik.WinForms.Documents.Model;
using Telerik.WinForms.Documents.Model.Styles;
using Telerik.WinForms.RichTextEditor;
using Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs;

namespace Telerik.WinForms.RichTextEditor
{
    /// <summary>Current provider of the editor's texts; the base has none (null), so the project's providers answer the id.</summary>
    public class RichTextBoxLocalizationProvider
    {
        public static RichTextBoxLocalizationProvider CurrentProvider { get; set; } = new RichTextBoxLocalizationProvider();

        public virtual string GetLocalizedString(string id) => null;
    }
}

namespace Telerik.WinForms.RichTextEditor.RichTextBoxUI { }

namespace Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs
{
    public class FontPropertiesDialog : Form { }
    public class ParagraphPropertiesDialog : Form { }
    public class StyleFormattingPropertiesDialog : Form { }
    public class ModifyMultiLevelListDialog : Form { }
    public class ProtectDocumentDialog : Form { }
    public class UnprotectDocumentDialog : Form { }
    public class ChangeEditingPermissionsDialog : Form { }
    public class SpellCheckingDialog : Form { }
    public class FindReplaceDialog : Form { }
    public class TabStopsPropertiesDialog : Form { }
    public class FloatingBlockPropertiesDialog : Form { }
}

namespace Telerik.WinControls.RichTextEditor.UI
{
    /// <summary>A save dialog: ShowDialog answers whether a file was chosen; SafeFileName presets and then holds the chosen path.</summary>
    public class SaveFileDialog
    {
        public string Filter { get; set; }
        public string SafeFileName { get; set; }

        public bool ShowDialog()
        {
            if (Telerik.WinControls.ScriptedDialogs.Scripted)
            {
                string strAnswer = Telerik.WinControls.ScriptedDialogs.NextFileName();
                if (strAnswer != null)
                    SafeFileName = strAnswer;
                return strAnswer != null;
            }
            using (var dialog = new System.Windows.Forms.SaveFileDialog { Filter = Filter, FileName = SafeFileName })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                SafeFileName = dialog.FileName;
                return true;
            }
        }

        public Stream OpenFile() => File.Open(SafeFileName, FileMode.Create);
    }

    public class OpenFileDialog
    {
        public string Filter { get; set; }
        public string FileName { get; set; }

        public bool ShowDialog()
        {
            if (Telerik.WinControls.ScriptedDialogs.Scripted)
            {
                string strAnswer = Telerik.WinControls.ScriptedDialogs.NextFileName();
                if (strAnswer != null)
                    FileName = strAnswer;
                return strAnswer != null;
            }
            using (var dialog = new System.Windows.Forms.OpenFileDialog { Filter = Filter, FileName = FileName })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                FileName = dialog.FileName;
                return true;
            }
        }
    }
}

namespace Telerik.WinControls.UI
{
    public enum ApplicationMenuStyle { ApplicationMenu, BackstageView }

    public class RichTextBoxElement : LightVisualElement
    {
        public FontPropertiesDialog FontPropertiesDialog { get; set; }
        public ParagraphPropertiesDialog ParagraphPropertiesDialog { get; set; }
        public StyleFormattingPropertiesDialog StyleFormattingPropertiesDialog { get; set; }
        public ProtectDocumentDialog ProtectDocumentDialog { get; set; }
        public UnprotectDocumentDialog UnprotectDocumentDialog { get; set; }
        public ChangeEditingPermissionsDialog ChangeEditingPermissionsDialog { get; set; }
        public SpellCheckingDialog SpellCheckingDialog { get; set; }
        public FindReplaceDialog FindReplaceDialog { get; set; }
        public TabStopsPropertiesDialog TabStopsPropertiesDialog { get; set; }
        public FloatingBlockPropertiesDialog FloatingBlockPropertiesDialog { get; set; }
    }

    /// <summary>The editor: holds its RadDocument, shows and prints the document's text.</summary>
    public class RadRichTextEditor : RadControl
    {
        private RadDocument document = new RadDocument();

        public RichTextBoxElement RichTextBoxElement { get; } = new RichTextBoxElement();
        public Color BorderColor { get; set; }
        public Color SelectionFill { get; set; }
        public DocumentLayoutMode LayoutMode { get; set; }

        public event EventHandler Loaded;
        public event EventHandler DocumentChanged;

        public RadDocument Document
        {
            get => document;
            set
            {
                document = value ?? new RadDocument();
                Invalidate();
                DocumentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawString(document.ToString(), Font, Brushes.Black, ClientRectangle);
        }

        public void Print(bool showPrintDialog)
        {
            using (var printDocument = new PrintDocument())
            {
                printDocument.PrintPage += (s, e) => e.Graphics.DrawString(document.ToString(), Font, Brushes.Black, e.MarginBounds);
                if (ScriptedPrint.Run(printDocument))
                    return;
                if (showPrintDialog)
                {
                    using (var dialog = new PrintDialog { Document = printDocument })
                        if (dialog.ShowDialog(this) != DialogResult.OK)
                            return;
                }
                printDocument.Print();
            }
        }
    }

    public class RadRichTextEditorRuler : RadControl
    {
        public RadRichTextEditor AssociatedRichTextBox { get; set; }
    }

    public class RibbonTab : RadItem
    {
        public bool IsSelected { get; set; }
    }

    public class CommandTabEventArgs : EventArgs
    {
        public CommandTabEventArgs(RibbonTab commandTab) { CommandTab = commandTab; }
        public RibbonTab CommandTab { get; }
    }

    public delegate void CommandTabEventHandler(object sender, CommandTabEventArgs args);

    public class RadRibbonBarElement : LightVisualElement
    {
        public event CommandTabEventHandler CommandTabCollapsed;
    }

    /// <summary>The editor's ribbon: its command tabs carry the texts the current RichTextBoxLocalizationProvider gives when it is made.</summary>
    public class RichTextEditorRibbonBar : RadControl
    {
        private static readonly string[] TabIds = { "RibbonUI_TabHome", "RibbonUI_TabInsert", "RibbonUI_TabPageLayout", "RibbonUI_TabReferences",
            "RibbonUI_TabMailings", "RibbonUI_TabReview", "RibbonUI_TabView", "RibbonUI_TabTableDesign", "RibbonUI_TabTableLayout" };

        public RichTextEditorRibbonBar()
        {
            foreach (var id in TabIds)
                CommandTabs.Add(new RibbonTab { Text = RichTextBoxLocalizationProvider.CurrentProvider?.GetLocalizedString(id) ?? id });
            CommandTabs[0].IsSelected = true;
        }

        public List<RibbonTab> CommandTabs { get; } = new List<RibbonTab>();
        public RadRibbonBarElement RibbonBarElement { get; } = new RadRibbonBarElement();
        public ApplicationMenuStyle ApplicationMenuStyle { get; set; }
        public RadRichTextEditor AssociatedRichTextEditor { get; set; }
        public BuiltInStylesVersion BuiltInStylesVersion { get; set; }
        public bool CloseButton { get; set; }
        public bool MaximizeButton { get; set; }
        public bool MinimizeButton { get; set; }
        public RadItem ExitButton { get; } = new RadItem();
        public RadItem OptionsButton { get; } = new RadItem();
    }
}
