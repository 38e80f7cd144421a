/*
 * Wraps a RadButton in a borderless panel docked to the top, 30 pixels high with 3 pixels of
 * padding, so several of them stack as a vertical list of actions. Name, text, image, display
 * style, alignment, font and back color are passed on to the inner button. The button's Click is
 * raised again from the panel, with the panel as sender. The back and group flags and the title
 * are only stored here for callers to read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace InfoCenter
{
   public class ICActionButton : RadPanel
   {
      /// <summary>
      /// Created with the field so it exists before the constructor docks it to fill the panel.
      /// </summary>
      private RadButton m_Button = new RadButton();
      private bool m_IsBackButton = false;
      private bool m_IsGroupButton = false;
      private string m_Title;

      public ICActionButton()
      {
         this.SuspendLayout();
         this.PanelElement.PanelBorder.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
         this.DockPadding.All = 3;
         this.Dock = DockStyle.Top;
         this.Size = new System.Drawing.Size(0, 30);
         m_Button.Click += actionButton_Click;
         m_Button.Dock = DockStyle.Fill;
         Controls.Add(m_Button);
         this.ResumeLayout(true);
      }

      #region Events

      /// <summary>
      /// This event is declared without new and hides Control.Click. Handlers attached through a
      /// Control reference hear clicks on the panel itself, not on the inner button.
      /// </summary>
      public event EventHandler Click;

      protected void raise_Click(object value0, EventArgs value1)
      {
         // Copying the delegate first keeps a handler removed on another thread from turning the
         // invoke into a null call.
         var evnt = Click;
         if (evnt != null)
         {
            evnt(value0, value1);
         }
      }
      #endregion Events

      public bool IsBackButton
      {
         get
         {
            return m_IsBackButton;
         }
         set
         {
            m_IsBackButton = value;
         }
      }

      public bool IsGroupButton
      {
         get { return m_IsGroupButton; }
         set { m_IsGroupButton = value; }
      }


      /// <summary>
      /// Hides Control.Name. Through this type it reads and writes the inner button's name, while
      /// through a Control reference the panel's own name is used.
      /// </summary>
      public virtual new String Name
      {
         get
         {
            String retval = m_Button.Name;
            GC.KeepAlive(this);
            return retval;
         }
         set
         {
            m_Button.Name = value;
            GC.KeepAlive(this);
         }
      }

      public string Title
      {
         get { return m_Title; }
         set { m_Title = value; }
      }

      public override string Text
      {
         get
         {
            string retval = m_Button.Text;
            GC.KeepAlive(this);
            return retval;
         }
         set
         {
            m_Button.Text = value;
            GC.KeepAlive(this);
         }
      }


      public Image Image
      {
         get
         {
            Image retval = m_Button.Image;
            GC.KeepAlive(this);
            return retval;
         }
         set
         {
            m_Button.Image = value;
            GC.KeepAlive(this);
         }
      }

      public override Font Font
      {
         get { return base.Font; }
         // Font and BackColor are set on both the panel and the button so the two stay alike, and
         // the getters read the panel.
         set
         {
            base.Font = value;
            m_Button.Font = value;
            GC.KeepAlive(this);
         }
      }

      public override Color BackColor
      {
         get { return base.BackColor; }
         set
         {
            base.BackColor = value;
            m_Button.BackColor = value;
            GC.KeepAlive(this);
         }
      }



      public DisplayStyle DisplayStyle
      {
         get
         {
            DisplayStyle retval = m_Button.DisplayStyle;
            GC.KeepAlive(this);
            return retval;
         }
         set
         {
            m_Button.DisplayStyle = value;
            GC.KeepAlive(this);
         }
      }

      public System.Drawing.ContentAlignment TextAlignment
      {
         get
         {
            System.Drawing.ContentAlignment retval = m_Button.TextAlignment;
            GC.KeepAlive(this);
            return retval;
         }
         set
         {
            m_Button.TextAlignment = value;
            GC.KeepAlive(this);
         }
      }

      public RadButton Button
      {
         get { return m_Button; }
      }

      private void actionButton_Click(object sender, EventArgs e)
      {
         raise_Click(this, e);
      }
   }
}
