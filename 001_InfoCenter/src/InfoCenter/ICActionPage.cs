/*
 * A page of a page view that holds action elements, either directly or inside a scrollable panel
 * when one is set. The element properties read from whichever of the two holds them.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace InfoCenter
{
   public class ICActionPage : RadPageViewPage
   {
      RadScrollablePanel m_PagePanel = null;
      private String m_PagePath;



      /// <summary>
      /// Returns the scrollable panel's inner container when m_PagePanel is set, and otherwise the
      /// page's own controls.
      /// </summary>
      public virtual Control.ControlCollection Elements
      {
         get
         {
            RadScrollablePanel pagepanel = m_PagePanel;
            if (!(pagepanel == null))
            {
               Control.ControlCollection retval1 = pagepanel.PanelContainer.Controls;
               GC.KeepAlive(this);
               return retval1;
            }
            GC.KeepAlive(this);
            return this.Controls;
         }
      }

      public virtual int ElementsCount
      {
         get
         {
            RadScrollablePanel pagepanel = m_PagePanel;
            if (!(pagepanel == null))
            {
               int retval1 = pagepanel.PanelContainer.Controls.Count;
               GC.KeepAlive(this);
               return retval1;
            }
            int retval2 = this.Controls.Count;
            GC.KeepAlive(this);
            return retval2;
         }
      }

      /// <summary>
      /// Scans every element and keeps the one with the largest Y. Because the test is &gt;=, a tie
      /// goes to the element later in the collection: tops at 0, 30 and 30 give the third. Returns
      /// null when there are no elements.
      /// </summary>
      public virtual Control LastElement
      {
         get
         {
            Control control = null;
            if (ElementsCount == 0)
            {
               return null;
            }
            Control.ControlCollection colElements = this.Controls;
            RadScrollablePanel pagepanel = m_PagePanel;
            if (!(pagepanel == null))
            {
               colElements = pagepanel.PanelContainer.Controls;
            }
            foreach (Control element in colElements)
            {
               if (control == null)
               {
                  control = element;
               }
               else if (element.Location.Y >= control.Location.Y)
               {
                  control = element;
               }
            }
            GC.KeepAlive(this);
            return control;
         }
      }

      /// <summary>
      /// Stored as given; nothing here reads it.
      /// </summary>
      public string PagePath
      {
         get { return m_PagePath; }
         set { m_PagePath = value; }
      }


   }
}
