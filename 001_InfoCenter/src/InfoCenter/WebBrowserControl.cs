/*
 * Hosts a Chromium browser control and loads pages into it, either from a URL property or from the
 * Url column of rows returned by an SQL script over an OLE DB connection. The engine is
 * initialized once per process, before the first control is built. bind_element, which fill and
 * refresh_data call, runs the script and queues one load per row through DoLoadDocument. Binding
 * errors are stored in the inherited message and code fields, logged, and returned as the code.
 */
using CefSharp;
using CefSharp.WinForms;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace InfoCenter
{
   public class WebBrowserControl : InfoCenterControlBase
   {

      /// <summary>
      /// Shared by all instances, so the engine setup runs only for the first control created,
      /// since CefSharp allows Cef.Initialize just once per process.
      /// </summary>
      protected static bool isInitialized = false;
      private global::CefSharp.WinForms.ChromiumWebBrowser viewer1;

      public WebBrowserControl(InfoCenterBase _base) : base(_base)
      {
         try
         {
            //Ggf muss CEF initialisiert werden
            if (!isInitialized)
            {
               var settings = new CefSettings();
               // Switches off GPU use and the GPU shader disk cache through command-line switches
               // passed to the engine.
               settings.CefCommandLineArgs.Add("disable-gpu", "1");
               settings.CefCommandLineArgs.Add("disable-gpu-shader-disk-cache");
               Cef.Initialize(settings);
               isInitialized = true;
            }

            this.InitializeComponent();
            // Hands the browser to the inherited DataControl member.
            DataControl = viewer1;

            //Control für das Füllen des Containers vorbereiten
            this.Dock = DockStyle.Fill;
            viewer1.Dock = DockStyle.Fill;
         }
         catch
         {
            // Disposing before rethrowing releases a partly built control, including a browser
            // already created, and the caller still sees the original exception.
            this.Dispose();
            throw;
         }

         GC.KeepAlive(this);
      }

      private void ReleaseResources()
      {
      }

      private void InitializeComponent()
      {
         global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(WebBrowserControl));
         viewer1 = new ChromiumWebBrowser();
         SuspendLayout();
         // 
         // viewer1
         // 
         viewer1.Dock = System.Windows.Forms.DockStyle.Fill;
         viewer1.Location = new System.Drawing.Point(24, 22);
         viewer1.Name = "radWebBrowserItem";
         viewer1.TabIndex = 0;
         AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         Controls.Add(viewer1);
         Name = "WebBrowserControl";
         Size = new System.Drawing.Size(1006, 510);
         ResumeLayout(false);
         PerformLayout();

      }

      #region Events


      public delegate void MouseClickEventHandler(Object sender, System.Windows.Forms.MouseEventArgs e);
      public event MouseClickEventHandler MouseClick;
      protected void raise_MouseClick(Object value0, System.Windows.Forms.MouseEventArgs value1)
      {
         var evnt = MouseClick;
         if (evnt != null)
         {
            evnt(value0, value1);
         }
      }

      public delegate void LoadDocumentEventHandler(Object sender, String e);
      public event LoadDocumentEventHandler LoadDocument;

      protected void raise_LoadDocument(Object value0, String value1)
      {
         var evnt = LoadDocument;
         if (evnt != null)
         {
            evnt(value0, value1);
         }
      }

      #endregion Events

      public override int add_element(string strElement, string strType)
      {
         base.add_element(strElement, strType);
         strElement.ToUpper();
         strType.ToUpper();
         GC.KeepAlive(this);
         return 0;
      }

      public override int set_property(string strElement, string strKey, string strValue)
      {
         base.set_property(strElement, strKey, strValue);

         // Macros in the value are expanded before use, and the key is upper-cased so URL, url and
         // Url all match.
         strValue = infoCenterBase.do_macros(strValue);

         CultureInfo enUsformat = CultureInfo.CreateSpecificCulture("en-US");
         strKey = strKey.ToUpper();

         try
         {
            // Properties for WebBrowser
            if (strKey == "TITLE")
            {
            }
            else if (strKey == "URL")
            {
               if (strValue.StartsWith("http://http"))
               {
                  strValue = strValue.Substring(7);
               }
               viewer1.LoadUrl(strValue);

            }
         }
         catch (Exception x)
         {
         }

         GC.KeepAlive(this);
         return 0;
      }

      /// <summary>
      /// Returns 0 on success or when there is no browser. It returns 0x10000001 when the
      /// connection fails to open, and 0x10000002 when no script is configured or the query fails,
      /// each time after storing and logging the message.
      /// </summary>
      public override int bind_element(String ElementID)
      {
         m_strErrorMsg = "";
         ElementID = ElementID.ToUpper();
         string tmpMsg = "";

         if (viewer1 == null)
         {
            return 0;
         }

         OleDbConnection cn = null;

         // Open connection
         try
         {
            // The lookup uses the upper-cased id, so the caller's casing does not change which
            // connection is used.
            cn = new OleDbConnection(get_ConnectionString(ElementID));
            cn.Open();
         }
         catch (Exception e)
         {
            tmpMsg = e.GetType().ToString() + ": " + e.Message;
            m_strErrorMsg = tmpMsg;
            m_nErrorCode = 0x10000001;
            infoCenterBase.SysLog(tmpMsg, "WebBrowser", 0x10000001, 3);

            return m_nErrorCode;
         }

         // Kein SQL Skript vorhanden
         if (String.IsNullOrEmpty(get_SQLCommand(ElementID)))
         {
            cn.Close();
            tmpMsg = "Konfigurationsfehler: es wurde kein SQL Skript zum WebBrowser '" + ElementID + "/" + InfoCenterActionID + "' gefunden!";
            m_strErrorMsg = tmpMsg;
            m_nErrorCode = 0x10000002;
            infoCenterBase.SysLog(tmpMsg, "WebBrowser", 0x10000002, 3);
            GC.KeepAlive(this);
            return m_nErrorCode;
         }


         try
         {
            OleDbCommand cmd = new OleDbCommand(get_SQLCommandPrepared(ElementID), cn);
            cmd.CommandTimeout = CommandTimeout;
            // CloseConnection makes closing the reader also close the connection, so the later
            // cn.Close call has nothing left to do.
            OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            // Each row queues its own load into the same viewer, so with several rows the loads
            // follow one another in row order.
            while (dr.HasRows && dr.Read())
            {
               string strFile = Helpers.GetSaveColumnString(dr, "Url");
               LoadDocumentEventHandler ee = new LoadDocumentEventHandler(DoLoadDocument);
               // Loading is posted to the control's message loop rather than run inside the
               // open reader, so each load happens after bind_element returns.
               BeginInvoke(ee, new object[] { this, strFile });
            }

            dr.Close();
            cn.Close();
         }
         catch (Exception e)
         {
            tmpMsg = e.GetType().ToString() + ": " + e.Message;
            m_strErrorMsg = tmpMsg;
            m_nErrorCode = 0x10000002;
            infoCenterBase.SysLog(tmpMsg, "WebBrowser", 0x10000002, 3);

            try
            {
               cn.Close();
            }
            catch (Exception) { }

            return m_nErrorCode;
         }

         return 0;
      }

      public void DoLoadDocument(Object sender, String file)
      {
         if (file.StartsWith("http://http"))
         {
            file = file.Substring(7);
         }
         viewer1.LoadUrl(file);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Binds with an empty id and drops the returned code, so a failed bind still reports 0.
      /// </summary>
      public override int fill()
      {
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

      /// <summary>
      /// Reads a null-terminated byte string from the caller, so the pointer must stay valid for
      /// the call.
      /// </summary>
      public unsafe void set_name(sbyte* pszText)
      {
         viewer1.Name = new string(pszText);
         GC.KeepAlive(this);
      }

      public void set_focus()
      {
         viewer1.Focus();
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Bold and italic combine as flags: both true gives Bold | Italic, and neither gives
      /// Regular. The font is set on this control.
      /// </summary>
      public unsafe void set_font(sbyte* pszFontName, Single fPoints, bool blBold, bool blItalic)
      {
         FontStyle fontSytyle = FontStyle.Regular;

         if (blBold == true)
         {
            fontSytyle = FontStyle.Bold;
         }

         if (blItalic == true)
         {
            fontSytyle = fontSytyle | FontStyle.Italic;
         }

         this.Font = new Font(new string(pszFontName), fPoints, fontSytyle, GraphicsUnit.Point, 0);
      }

      public void reset()
      {
         clear();
      }

      protected override void Dispose(bool A_0)
      {
         if (A_0)
         {
            try
            {
               ReleaseResources();
            }
            finally
            {
               // The finally block makes the base dispose run even if releasing resources throws.
               base.Dispose(A_0);
            }
         }
         else
         {
            base.Dispose(A_0);

         }
      }
   }
}
