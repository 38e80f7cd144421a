/*
 * Names each template field as a constant string, used both as a dictionary key and as the English
 * text in the template localization provider.
 */
namespace CustomLocalization
{
    public class Ic_TemplatesStringId
    {
        /// <summary>
        /// Renaming one of these values changes the key, so the matching German dictionary entry
        /// must use the same string.
        /// </summary>
        public const string Name = "Name";
        public const string IsStandard = "IsStandard";
        public const string IsDisabled = "IsDisabled";
        public const string ForceLoad = "ForceLoad";
        public const string Text = "Text";
        public const string Description = "Description";
        public const string Theme = "Theme";
        public const string Template = "Template";
        public const string Station = "Station";
        public const string UserOrGroup = "UserOrGroup";
        public const string DeviceType = "DeviceType";
        public const string Version = "Version";
        public const string CreateUser = "CreateUser";
        public const string ModifyUser = "ModifyUser";
        public const string CreateTimeStamp = "CreateTimeStamp";
        public const string ModifyTimeStamp = "ModifyTimeStamp";
    }
}
