using Telerik.WinControls.UI;
using Telerik.WinControls.XmlSerialization;

namespace InfoCenter
{
    /// <summary>
    /// modified GridViewLayoutSerializer 
    ///     -  use colum name value for elements instead of types (elements are collection names)
    /// </summary>
    public class IC_GridViewLayoutSerializer : GridViewLayoutSerializer
    {
        public IC_GridViewLayoutSerializer(ComponentXmlSerializationInfo componentSerializationInfo)
            : base(componentSerializationInfo)
        {
        }

        /// <summary>
        /// Elements whose type is registered with the BarcodeColumnsManager are written under their
        /// column name, so a saved layout stores names instead of type names. All other types keep
        /// the base naming.
        /// </summary>
        protected override string GetElementNameByType(System.Type elementType)
        {
            string name = null;
            // If the lookup fails, name stays null and is never returned. The base naming is used
            // instead.
            if (GridControl.BarcodeColumnsManager.GetColumnName(elementType, out name))
            {
                return name;
            }
            return base.GetElementNameByType(elementType);
        }
    }
}
