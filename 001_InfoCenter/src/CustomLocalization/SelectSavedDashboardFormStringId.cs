/*
 * Holds the window texts for selecting a saved dashboard, which double as English text and as
 * lookup keys.
 */
namespace CustomLocalization
{
    public class SelectSavedDashboardFormStringId
    {
        public const string WindowTitle = "Select saved dashboard";
        public const string SelectButton = "Select";
        public const string ErrorNothingSelectedHeader = "Nothing selected";
        public const string ErrorNothingSelectedMessage = "You must select the dashboard to load";
    }
}
