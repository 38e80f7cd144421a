/*
 * Grid control whose layout serialization is done by IC_GridViewLayoutSerializer in place of the
 * default serializer.
 */
using Telerik.WinControls.UI;
using Telerik.WinControls.XmlSerialization;

namespace InfoCenter
{
    public class IC_RadGridView : Telerik.WinControls.UI.RadGridView
    {
        protected override Telerik.WinControls.UI.GridViewLayoutSerializer CreateGridViewLayoutSerializer(ComponentXmlSerializationInfo info)
        {
            return new IC_GridViewLayoutSerializer(info);
        }
    }
}
