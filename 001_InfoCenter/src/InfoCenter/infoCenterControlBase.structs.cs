/*
 * Small holder types for the help action opened from the context menu and for a script paired with
 * its OLE DB connection, plus the UpdatingLinkAction event's delegate.
 */
using System.Data.OleDb;
namespace InfoCenter
{
  public partial class InfoCenterControlBase : iLinkControl
  {
    protected class HelpAction
    {
      public string ActionType;
      public string ActionName;
    }

    protected class ScriptWithConnection
    {
      public OleDbConnection Connection;
      public string Script;
    }

    public delegate void UpdatingLinkActionEventHandler(object sender, System.EventArgs e);
  }
}
