/*
 * Holds one IC_Actions row as settable properties. Database.GetDtos fills them, and the parameter
 * and key overrides read them back. Name, IsStandard, UserOrGroup and Station together make up the
 * key used there.
 */
namespace InfoCenter.DatabaseClasses.IC_ACTIONS
{
    /// <summary>
    /// Data Transfer Object for table IC_Actions
    /// </summary>
    public class Dto : IDto
    {
        public string Name { get; set; }
        public bool IsStandard { get; set; }
        public bool IsDisabled { get; set; }
        public string GroupName { get; set; }
        public string ButtonText { get; set; }
        public string Title { get; set; }
        public int Prio { get; set; }
        public string ActionType { get; set; }
        public string Description { get; set; }
        public string Properties { get; set; }
        public string DragAndDropFields { get; set; }
        public string DragAndDropInitialValues { get; set; }
        public string HelpActionName { get; set; }
        public string Station { get; set; }
        public string UserOrGroup { get; set; }
        public string DeviceType { get; set; }
        public string Version { get; set; }
    }
}
