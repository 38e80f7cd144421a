/*
 * Hosts a PDF viewer inside the InfoCenter control framework and loads documents into it either
 * from configuration properties or from filenames returned by a database query. set_property
 * expands macros in the value, then applies title, file, navigator and thumbnail settings.
 * bind_element opens an OleDb connection for the element, runs its prepared SQL and queues each
 * row's file for DoLoadDocument on the UI message loop. fill and refresh_data both go through
 * bind_element with an empty element ID. Each failure stores the message and code in m_strErrorMsg
 * and m_nErrorCode, writes to SysLog and, in bind_element, puts a localized error text on the
 * viewer.
 */
#pragma warning disable format
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Windows.Threading;
using CustomLocalization;
using Telerik.WinControls.UI;

namespace InfoCenter
{
	public class PDFViewerControl : InfoCenterControlBase
	{
		public delegate void MouseClickEventHandler(object sender, MouseEventArgs e);

		public delegate void LoadDocumentEventHandler(object sender, string e);

		private RadPdfViewerNavigator radPdfViewerNavigator1;

		private RadPdfViewer viewer1;

		public PDFViewerControl(InfoCenterBase _base)
			: base(_base)
		{
			InitializeComponent();
			// Exposing the viewer as DataControl lets the base class treat it as this control's
			// data surface.
			DataControl = viewer1;
			Dock = DockStyle.Fill;
			// The navigator bar and thumbnails start off and are only turned on by NAVIGATOR or
			// THUMBNAILS set to "1" in set_property.
			radPdfViewerNavigator1.Hide();
			viewer1.EnableThumbnails = false;
			GC.KeepAlive(this);
		}

		private void protected_Dispose(bool A_0)
		{
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PDFViewerControl));
			radPdfViewerNavigator1 = new RadPdfViewerNavigator();
			viewer1 = new RadPdfViewer();
			((System.ComponentModel.ISupportInitialize)radPdfViewerNavigator1).BeginInit();
			((System.ComponentModel.ISupportInitialize)viewer1).BeginInit();
			SuspendLayout();
			viewer1.Dock = DockStyle.Fill;
			viewer1.Location = new System.Drawing.Point(24, 22);
			viewer1.Name = "radPDFViewer1";
			viewer1.TabIndex = 0;
			viewer1.Text = "radPDFViewer1";
			radPdfViewerNavigator1.AssociatedViewer = viewer1;
			radPdfViewerNavigator1.Dock = DockStyle.Top;
			radPdfViewerNavigator1.Location = new System.Drawing.Point(0, 0);
			radPdfViewerNavigator1.Name = "radPdfViewerNavigator1";
			radPdfViewerNavigator1.Size = new System.Drawing.Size(1541, 38);
			radPdfViewerNavigator1.TabIndex = 2;
			radPdfViewerNavigator1.Text = "radPdfViewerNavigator1";
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Controls.Add(viewer1);
			Controls.Add(radPdfViewerNavigator1);
			base.Name = "PDFViewerControl";
			base.Size = new System.Drawing.Size(1006, 510);
			((System.ComponentModel.ISupportInitialize)radPdfViewerNavigator1).EndInit();
			((System.ComponentModel.ISupportInitialize)viewer1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		public event MouseClickEventHandler MouseClick;

		protected void raise_MouseClick(object value0, MouseEventArgs value1)
		{
			// Copying the delegate to a local means an unsubscribe between the null check and the
			// call cannot leave a null to invoke.
			MouseClickEventHandler mouseClickEvent = this.MouseClick;
			if (mouseClickEvent != null)
			{
				mouseClickEvent(value0, value1);
			}
		}

		public event LoadDocumentEventHandler LoadDocument;

		protected void raise_LoadDocument(object value0, string value1)
		{
			LoadDocumentEventHandler loadDocumentEvent = this.LoadDocument;
			if (loadDocumentEvent != null)
			{
				loadDocumentEvent(value0, value1);
			}
		}

		public override int add_element(string strElement, string strType)
		{
			base.add_element(strElement, strType);
			strElement = strElement.ToUpper();
			strType = strType.ToUpper();
			GC.KeepAlive(this);
			return 0;
		}

		public override int set_property(string strElement, string strKey, string strValue)
		{
			base.set_property(strElement, strKey, strValue);
			strValue = infoCenterBase.do_macros(strValue);
			CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
			strKey = strKey.ToUpper();
			// An exception from loading a document is logged and its error code returned. A bad
			// path leaves the control as it was.
			try
			{
				// Only the key is uppercased, so the value comparisons below are exact: "1"
				// enables, while "0" or any other value changes nothing and never hides the
				// navigator again.
				if (strKey == "TITLE")
				{
					viewer1.Text = strValue;
				}
				// FILE and FILENAME are synonyms and load at once on the calling thread, unlike
				// the queued loads in bind_element.
				if (strKey == "FILE")
				{
					viewer1.LoadDocument(strValue);
				}
				if (strKey == "FILENAME")
				{
					viewer1.LoadDocument(strValue);
				}
				if (strKey == "NAVIGATOR" && strValue == "1")
				{
					radPdfViewerNavigator1.Show();
				}
				if (strKey == "THUMBNAILS" && strValue == "1")
				{
					viewer1.EnableThumbnails = true;
				}
			}
			catch (Exception exn)
			{
				m_strErrorMsg = exn.GetType().ToString() + ": " + exn.Message;
				m_nErrorCode = 268435458;
				infoCenterBase.SysLog(m_strErrorMsg, "PDFViewer", 268435458, 3);
				return m_nErrorCode;
			}
			GC.KeepAlive(this);
			return 0;
		}

		public override int bind_element(string ElementID)
		{
			m_strErrorMsg = "";
			ElementID = ElementID.ToUpper();
			// With no viewer there is nothing to bind, and this counts as success.
			if (viewer1 == null)
			{
				return 0;
			}
			OleDbConnection MyOleDbConnectionLitteBase = null;
			try
			{
				// The connection string comes from the base class for this element ID and is
				// opened before the SQL is checked.
				MyOleDbConnectionLitteBase = new OleDbConnection(get_ConnectionString(ElementID));
				MyOleDbConnectionLitteBase.Open();
			}
			catch (Exception exn)
			{
				string zg = exn.GetType().ToString() + ": " + exn.Message;
				m_strErrorMsg = zg;
				m_nErrorCode = 268435457;
				string str = "PDFViewer";
				infoCenterBase.SysLog(zg, str, 268435457, 3);
				string zf = "Error occured on request!";
				viewer1.Text = CommonLocalizationProvider.CurrentProvider.GetLocalizedString(zf);
				return m_nErrorCode;
			}
			// A missing SQL command is a configuration error, so the already opened connection is
			// closed here before returning the error code.
			if (string.IsNullOrEmpty(get_SQLCommand(ElementID)))
			{
				MyOleDbConnectionLitteBase.Close();
				string text = "Konfigurationsfehler: es wurde kein SQL Skript zum Map-Layer '" + ElementID + "/" + InfoCenterActionID + "' gefunden!";
				m_strErrorMsg = text;
				m_nErrorCode = 268435458;
				string str2 = "PDFViewer";
				infoCenterBase.SysLog(text, str2, 268435458, 3);
				string text2 = "Error occured on request!";
				viewer1.Text = CommonLocalizationProvider.CurrentProvider.GetLocalizedString(text2);
				GC.KeepAlive(this);
				return m_nErrorCode;
			}
			try
			{
				OleDbCommand test = new OleDbCommand(get_SQLCommandPrepared(ElementID), MyOleDbConnectionLitteBase);
				test.CommandTimeout = CommandTimeout;
				// CloseConnection ties the connection's lifetime to the reader, so closing the
				// reader also closes the connection.
				OleDbDataReader MyOleDbReader = test.ExecuteReader(CommandBehavior.CloseConnection);
				// Each row's "Filename" is posted to the control's message loop rather than
				// loaded here, so loads run later in row order. Because each load unloads the
				// previous document, the last row's file is the one left showing.
				while (MyOleDbReader.HasRows && MyOleDbReader.Read())
				{
					string text3 = Helpers.GetSaveColumnString(MyOleDbReader, "Filename");
					LoadDocumentEventHandler handler = DoLoadDocument;
					object[] obj3 = new object[2] { this, text3 };
					// BeginInvoke needs the control's window handle; if it does not exist yet, the
					// exception is caught below and reported like a query error.
					BeginInvoke(handler, obj3);
				}
				MyOleDbReader.Close();
				MyOleDbConnectionLitteBase.Close();
			}
			catch (Exception exn2)
			{
				string zb = exn2.GetType().ToString() + ": " + exn2.Message;
				m_strErrorMsg = zb;
				m_nErrorCode = 268435458;
				string str3 = "PDFViewer";
				infoCenterBase.SysLog(zb, str3, 268435458, 3);
				string zd = "Error occured on request!";
				viewer1.Text = CommonLocalizationProvider.CurrentProvider.GetLocalizedString(zd);
				// The close is guarded so that a second failure cannot replace the error code
				// already recorded.
				try
				{
					MyOleDbConnectionLitteBase.Close();
				}
				catch (Exception)
				{
				}
				return m_nErrorCode;
			}
			return 0;
		}

		/// <summary>
		/// Unloads before loading. If the load then fails, the error is logged and kept as the
		/// control's error, and the viewer stays empty.
		/// </summary>
		public void DoLoadDocument(object sender, string file)
		{
			try
			{
				viewer1.UnloadDocument();
				viewer1.LoadDocument(file);
			}
			catch (Exception exn)
			{
				m_strErrorMsg = exn.GetType().ToString() + ": " + exn.Message;
				m_nErrorCode = 268435458;
				infoCenterBase.SysLog(m_strErrorMsg, "PDFViewer", 268435458, 3);
			}
			GC.KeepAlive(this);
		}

		public override int fill()
		{
			// The result of bind_element is dropped, so fill reports 0 even on failure; the error
			// is still kept in m_nErrorCode and m_strErrorMsg.
			bind_element("");
			return 0;
		}

		public override bool refresh_data()
		{
			fill();
			return true;
		}

		public void clear()
		{
		}

		public unsafe void set_name(sbyte* pszText)
		{
			// The pointer is read as a null-terminated ANSI string in the system code page.
			viewer1.Name = new string(pszText);
			GC.KeepAlive(this);
		}

		public void set_focus()
		{
			viewer1.Focus();
			GC.KeepAlive(this);
		}

		public unsafe void set_font(sbyte* pszFontName, float fPoints, bool blBold, bool blItalic)
		{
			// Bold and italic combine as flags; for example, blBold and blItalic both true give
			// Bold | Italic.
			FontStyle fontStyle = ((!blBold) ? FontStyle.Regular : FontStyle.Bold);
			if (blItalic)
			{
				fontStyle |= FontStyle.Italic;
			}
			// The font is set on this control, not on the viewer, so the viewer only picks it up
			// as an inherited ambient font.
			Font = new Font(new string(pszFontName), fPoints, fontStyle, GraphicsUnit.Point, 0);
		}

		public void reset()
		{
			clear();
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool A_0)
		{
			if (A_0)
			{
				try
				{
					protected_Dispose(A_0);
				}
				finally
				{
					// The finally block makes base disposal run even if the disposal hook throws.
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
#pragma warning restore format
