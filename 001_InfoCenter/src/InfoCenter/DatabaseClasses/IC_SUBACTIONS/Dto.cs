/*
 * Holds one IC_SubActions row as settable properties, filled by Database.GetDtos and read by its
 * overrides. ActionName links the row to its action, and Name, IsStandard, UserOrGroup and Station
 * form its key.
 */
namespace InfoCenter.DatabaseClasses.IC_SUBACTIONS
{
    /// <summary>
    /// Data Transfer Object for table IC_SubActions
    /// </summary>
    public class Dto : IDto
    {
        public string Name { get; set; }
        public bool IsStandard { get; set; }
        public bool IsDisabled { get; set; }
        public int Prio { get; set; }
        public string SubActionType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Properties { get; set; }
        public string ActionName { get; set; }
        public string Station { get; set; }
        public string UserOrGroup { get; set; }
        public string DeviceType { get; set; }
        public string Version { get; set; }
    }
}
