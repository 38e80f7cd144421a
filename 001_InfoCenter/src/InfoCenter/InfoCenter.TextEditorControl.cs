/*
 * Gives the Telerik rich-text editor dialogs the application's icon and hosts that editor in an
 * InfoCenter control. Each dialog subclass runs the base load and then reads the icon
 * "InfoCenter.icon" from the resources of the type named "InfoCenter.infoCenterControl".
 * TextEditorControl builds a ribbon bar, a ruler and an editor, and the ruler contains the editor.
 * It then swaps the editor's built-in dialogs for these subclasses and disables the tab whose text
 * matches the localized Mailings id. When the localized TableLayout tab collapses, it selects the
 * Home tab. A class-wide dictionary keyed by parent window handle is shared by all instances, and
 * an instance drops its own entry when its handle is destroyed.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.Themes;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.Localization;
using Telerik.WinForms.Documents.FormatProviders.Docx;
using Telerik.WinForms.Documents.FormatProviders.Html;
using Telerik.WinForms.Documents.FormatProviders.Pdf;
using Telerik.WinForms.Documents.FormatProviders.Rtf;
using Telerik.WinForms.Documents.FormatProviders.Txt;
using Telerik.WinForms.RichTextEditor;
using Telerik.WinForms.RichTextEditor.RichTextBoxUI;
using Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs;
using Telerik.WinForms.Documents.Model;
using Telerik.WinForms.Documents.Model.Styles;
using Telerik.WinForms.Documents.UI.Extensibility;


namespace InfoCenter
{
	/// <summary>
	/// The dialog subclasses below this one repeat the same OnLoad override, each for a different
	/// Telerik dialog type.
	/// </summary>
	public class MyFontPropertiesDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.FontPropertiesDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			// The base load runs first, so the icon set below is applied after the dialog's own
			// load handling.
			base.OnLoad(e);
			// The resource type is resolved by name at run time through Type.GetType, so renaming
			// or moving that type changes which resource set is searched.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			// The explicit cast throws InvalidCastException if the resource under that key is not
			// an Icon.
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyParagraphPropertiesDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.ParagraphPropertiesDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyStyleFormattingPropertiesDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.StyleFormattingPropertiesDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyModifyMultiLevelListDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.ModifyMultiLevelListDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyProtectDocumentDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.ProtectDocumentDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyUnprotectDocumentDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.UnprotectDocumentDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyChangeEditingPermissionsDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.ChangeEditingPermissionsDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MySpellCheckingDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.SpellCheckingDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyFindReplaceDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.FindReplaceDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyTabStopsPropertiesDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.TabStopsPropertiesDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}

	public class MyFloatingBlockPropertiesDialog : Telerik.WinForms.RichTextEditor.RichTextBoxUI.Dialogs.FloatingBlockPropertiesDialog
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(System.Type.GetType("InfoCenter.infoCenterControl"));

			this.Icon = ((System.Drawing.Icon)(resources.GetObject("InfoCenter.icon")));

			GC.KeepAlive(this);
		}
	}


	public class TextEditorControl : InfoCenterControlBase
	{
		/// <summary>
		/// If any step throws, the finally block disposes the partly built control before the
		/// exception leaves the constructor.
		/// </summary>
		public TextEditorControl(InfoCenterBase _base) : base(_base)
		{
			// This call is required by the Windows.Forms Designer.
			var completedSuccessfully = false;
			try
			{
				InitializeComponent();
				// The ruler is the outer container that holds the editor, so it becomes the
				// control handed to the base class.
				DataControl = textEditorRuler1;

				{
					// Each built-in dialog is replaced by a subclass from this file, so those
					// dialogs open with the application icon.
					textEditor1.RichTextBoxElement.FontPropertiesDialog = new MyFontPropertiesDialog();
					textEditor1.RichTextBoxElement.ParagraphPropertiesDialog = new MyParagraphPropertiesDialog();
					textEditor1.RichTextBoxElement.StyleFormattingPropertiesDialog = new MyStyleFormattingPropertiesDialog();
					textEditor1.RichTextBoxElement.ProtectDocumentDialog = new MyProtectDocumentDialog();
					textEditor1.RichTextBoxElement.UnprotectDocumentDialog = new MyUnprotectDocumentDialog();
					textEditor1.RichTextBoxElement.ChangeEditingPermissionsDialog = new MyChangeEditingPermissionsDialog();
					textEditor1.RichTextBoxElement.SpellCheckingDialog = new MySpellCheckingDialog();
					textEditor1.RichTextBoxElement.FindReplaceDialog = new MyFindReplaceDialog();
					textEditor1.RichTextBoxElement.TabStopsPropertiesDialog = new MyTabStopsPropertiesDialog();
					textEditor1.RichTextBoxElement.FloatingBlockPropertiesDialog = new MyFloatingBlockPropertiesDialog();

					// The handler below reacts only to tabs collapsing, not to other ribbon
					// changes.
					this.richTextEditorRibbonBar1.RibbonBarElement.CommandTabCollapsed += richTextEditorRibbonBar1_Changed;

					// Disable 'Mailings' tab.
					foreach (RibbonTab tab in this.richTextEditorRibbonBar1.CommandTabs)
					{
						string iTabText = "RibbonUI_TabMailings";

						// This matches on display text, so it only works if the ribbon's tab texts
						// come from the same current localization provider. It stops at the first
						// match, so at most one tab is disabled.
						if (tab.Text == RichTextBoxLocalizationProvider.CurrentProvider.GetLocalizedString(iTabText))
						{
							tab.Enabled = false;

							break;
						}
					}
				}

				GC.KeepAlive(this);

			  // The flag is set last, so any exception in the steps above leaves it false and
			  // triggers the Dispose call.
			  completedSuccessfully = true;
			}
			finally
			{
			  // if the constructor failed in between, call the Dispose method
			  // to call the Finalize() methods on those members that have already
			  // been initialized.
			  if (!completedSuccessfully)
				Dispose(true);
			}
		}

		/// <summary>
		/// The ruler is linked to the editor and holds it as a child, and the ribbon bar is linked
		/// to the same editor. Both the ruler and the ribbon bar are added to this control.
		/// BeginInit and SuspendLayout calls bracket all property changes so the controls apply
		/// them together at EndInit and ResumeLayout.
		/// </summary>
		private void InitializeComponent()
		{
			this.textEditorRuler1 = new Telerik.WinControls.UI.RadRichTextEditorRuler();
			this.textEditor1 = new Telerik.WinControls.UI.RadRichTextEditor();
			this.richTextEditorRibbonBar1 = new Telerik.WinControls.UI.RichTextEditorRibbonBar();
			((System.ComponentModel.ISupportInitialize)(this.textEditorRuler1)).BeginInit();
			this.textEditorRuler1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.textEditor1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.richTextEditorRibbonBar1)).BeginInit();
			this.SuspendLayout();
			// 
			// textEditorRuler1
			// 
			this.textEditorRuler1.AssociatedRichTextBox = this.textEditor1;
			this.textEditorRuler1.BackColor = System.Drawing.Color.White;
			this.textEditorRuler1.Controls.Add(this.textEditor1);
			this.textEditorRuler1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textEditorRuler1.Location = new System.Drawing.Point(0, 169);
			this.textEditorRuler1.Name = "textEditorRuler1";
			this.textEditorRuler1.Size = new System.Drawing.Size(1226, 239);
			this.textEditorRuler1.TabIndex = 0;
			// 
			// textEditor1
			// 
			this.textEditor1.BorderColor = System.Drawing.Color.FromArgb(156, 189, 232);
			this.textEditor1.LayoutMode = Telerik.WinForms.Documents.Model.DocumentLayoutMode.FlowNoWrap;
			this.textEditor1.Location = new System.Drawing.Point(29, 29);
			this.textEditor1.Name = "textEditor1";
			this.textEditor1.SelectionFill = System.Drawing.Color.FromArgb(128, 78, 158, 255);
			this.textEditor1.Size = new System.Drawing.Size(1196, 209);
			this.textEditor1.TabIndex = 0;
			this.textEditor1.Loaded += new System.EventHandler(this.textEditor1_Loaded);
			this.textEditor1.DocumentChanged += new System.EventHandler(this.textEditor1_DocumentChanged);
			// 
			// richTextEditorRibbonBar1
			// 
			this.richTextEditorRibbonBar1.ApplicationMenuStyle = Telerik.WinControls.UI.ApplicationMenuStyle.BackstageView;
			this.richTextEditorRibbonBar1.AssociatedRichTextEditor = this.textEditor1;
			this.richTextEditorRibbonBar1.BuiltInStylesVersion = Telerik.WinForms.Documents.Model.Styles.BuiltInStylesVersion.Office2019;
			this.richTextEditorRibbonBar1.CloseButton = false;
			this.richTextEditorRibbonBar1.ExitButton.Text = "Exit";
			this.richTextEditorRibbonBar1.Location = new System.Drawing.Point(0, 0);
			this.richTextEditorRibbonBar1.MaximizeButton = false;
			this.richTextEditorRibbonBar1.MinimizeButton = false;
			this.richTextEditorRibbonBar1.Name = "richTextEditorRibbonBar1";
			this.richTextEditorRibbonBar1.OptionsButton.Text = "Options";
			this.richTextEditorRibbonBar1.Size = new System.Drawing.Size(1226, 169);
			this.richTextEditorRibbonBar1.TabIndex = 1;
			this.richTextEditorRibbonBar1.TabStop = false;
			// 
			// TextEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.textEditorRuler1);
			this.Controls.Add(this.richTextEditorRibbonBar1);
			this.Name = "TextEditorControl";
			this.Size = new System.Drawing.Size(1226, 408);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			((System.ComponentModel.ISupportInitialize)(this.textEditorRuler1)).EndInit();
			this.textEditorRuler1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.textEditor1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.richTextEditorRibbonBar1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Drops this control's entry, keyed by the parent window handle, from the class-wide list.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			unsafe
			{
				// The parent window handle from the base class is converted to IntPtr so it can
				// serve as the dictionary key.
				var keyHwnd = (IntPtr)m_hwndParent;
				// Only this control's entry is removed. Entries registered under other parent
				// handles in the shared list stay in place.
				if (C_ControlList.ContainsKey(keyHwnd))
				{
					var hwnd = (IntPtr)m_hwndParent;
					C_ControlList.Remove(hwnd);
				}
			}

			// The list entry is dropped before the base handler runs.
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// SetAttribute overwrites any existing attribute of the same name, so saving twice into
		/// the same element leaves one pair of values. The action type is always the constant
		/// "TEXTEDITOR".
		/// </summary>
		public override void save_settings(XmlElement xmlNode)
		{
			string InfoCenterActionID = "InfoCenterActionID";
			xmlNode.SetAttribute(InfoCenterActionID, this.InfoCenterActionID);

			xmlNode.SetAttribute("InfoCenterActionType", "TEXTEDITOR");
		}

		public override void load_settings(XmlElement xmlNode)
		{
		}

		/// <summary>
		/// new string(sbyte*) reads bytes up to the first zero byte and decodes them with the
		/// system's ANSI code page. The caller must pass a zero-terminated buffer.
		/// </summary>
		public unsafe void set_name(sbyte* pszText)
		{
			this.textEditor1.Name = new string(pszText);

			GC.KeepAlive(this);
		}

		public void set_focus()
		{
			this.textEditor1.Focus();

			GC.KeepAlive(this);
		}

		public void load_document(Telerik.WinForms.Documents.Model.RadDocument doc)
		{
			// Replaces the editor's whole document with the one given; the editor keeps using that
			// same RadDocument object.
			this.textEditor1.Document = doc;

			GC.KeepAlive(this);
		}

		public override void Print()
		{
			try
			{
				// Passing true asks the editor to show the print dialog before printing.
				textEditor1.Print(true);
			}
			catch (Exception ex)
			{
				string caption = "Error";
				// Any exception is shown with its full text, including the stack trace. The
				// caption comes from the localization key "Error", and the exception is not
				// rethrown.
				RadMessageBox.Show(this, ex.ToString(), CustomLocalization.CommonLocalizationProvider.CurrentProvider.GetLocalizedString(caption), MessageBoxButtons.OK, RadMessageIcon.Error);
			}

			GC.KeepAlive(this);
		}

		private void SetMyStyleProperties()
		{
		}

		/// <summary>
		/// SetMyStyleProperties runs both when the editor has loaded and when its document changes.
		/// </summary>
		private void textEditor1_Loaded(object sender, EventArgs e)
		{
			this.SetMyStyleProperties();
		}

		private void textEditor1_DocumentChanged(object sender, EventArgs e)
		{
			this.SetMyStyleProperties();
		}

		/// <summary>
		/// Both conditions must hold: the tab's text equals the localized TableLayout id, and the
		/// tab is now collapsed. For example, when TableLayout collapses, the loop finds the tab
		/// whose text equals the localized Home id and selects it. Any other collapsed tab leaves
		/// the selection unchanged.
		/// </summary>
		private void richTextEditorRibbonBar1_Changed(object sender, CommandTabEventArgs e)
		{
			string text = e.CommandTab.Text;

			//The "TableLayout" command tab has been collapsed: select the "Home" command tab
			if (text == RichTextBoxLocalizationProvider.CurrentProvider.GetLocalizedString("RibbonUI_TabTableLayout") && e.CommandTab.Visibility == ElementVisibility.Collapsed)
			{
				foreach (RibbonTab tab in this.richTextEditorRibbonBar1.CommandTabs)
				{
					if (tab.Text == RichTextBoxLocalizationProvider.CurrentProvider.GetLocalizedString("RibbonUI_TabHome"))
					{
						tab.IsSelected = true;

						break;
					}
				}

			}


			GC.KeepAlive(this);
		}


		/// <summary>
		/// Outer container that hosts the editor; it is assigned to DataControl in the constructor.
		/// </summary>
		private Telerik.WinControls.UI.RadRichTextEditorRuler textEditorRuler1;
		private Telerik.WinControls.UI.RadRichTextEditor textEditor1;
		/// <summary>
		/// The ribbon bar bound to textEditor1; the constructor scans its CommandTabs for the
		/// Mailings, TableLayout and Home tabs.
		/// </summary>
		private Telerik.WinControls.UI.RichTextEditorRibbonBar richTextEditorRibbonBar1;

		/// <summary>
		/// Static, so every TextEditorControl instance shares this one dictionary. Each key is a
		/// parent window handle, and OnHandleDestroyed removes the entry for this control's parent.
		/// </summary>
		protected static Dictionary<IntPtr, IntPtr> C_ControlList = new Dictionary<IntPtr, IntPtr>();
	}
}
