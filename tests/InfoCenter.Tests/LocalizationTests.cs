/*
 * Switches the localizer's language and checks texts of the settings menu, a panel's context menu
 * and the save form. The switch changes static CurrentProvider members, so the test first collects
 * each public static CurrentProvider field or property in the InfoCenter and RadGridView
 * assemblies, saves their values and restores them in finally, so later tests get the providers
 * they had before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InfoCenter;
using Telerik.WinControls.UI;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public class LocalizationTests
    {
        /// <summary>Every provider's CurrentProvider (field or property) in InfoCenter and the Telerik stand-in.</summary>
        private static List<MemberInfo> Providers()
        {
            var members = new List<MemberInfo>();
            // Open generic types are skipped because their static members cannot be read;
            // FlattenHierarchy also finds inherited members, and only one member per declaring
            // type is kept, so a provider shared by subclasses is saved and restored once.
            foreach (var assembly in new[] { typeof(infoCenterControl).Assembly, typeof(RadGridView).Assembly })
                foreach (var type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                    foreach (var member in type.GetMember("CurrentProvider", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
                        if (!members.Any(m => m.DeclaringType == member.DeclaringType))
                            members.Add(member);
            return members;
        }

        /// <summary>
        /// A member is either a FieldInfo or a PropertyInfo, as GetMember returned it for this
        /// name.
        /// </summary>
        private static object Get(MemberInfo m) => m is FieldInfo f ? f.GetValue(null) : ((PropertyInfo)m).GetValue(null);

        private static void Set(MemberInfo m, object value)
        {
            if (m is FieldInfo f) f.SetValue(null, value);
            else ((PropertyInfo)m).SetValue(null, value);
        }

        [Fact]
        public void LanguageGermanGivesGermanTextsAndAnyOtherTheEnglishControlTexts()
        {
            var providers = Providers();
            var saved = providers.ToDictionary(m => m, Get);
            try
            {
                // After "049" the German texts are expected, after "001" the English ones.
                Localizer.Localizer.SetLaguage("049");
                using (var d = new Dashboard())
                {
                    Assert.Equal("Einstellungen laden", Dash.Settings(d, 0).Text);
                    var menu = Dash.Menu(d, d.Panel("GRID:", "DashLang"));
                    Assert.Contains(menu, m => m.Text == "Drucken");
                    Assert.Contains(menu, m => m.Text == "Daten &aktualisieren");
                    using (var form = new SaveDashboardForm(null, "", "u", "s"))
                        Assert.Equal("Dashboard speichern", form.Text);
                }

                Localizer.Localizer.SetLaguage("001");
                using (var d = new Dashboard())
                    Assert.Contains(Dash.Menu(d, d.Panel("GRID:", "DashLang")), m => m.Text == "&Refresh data");
            }
            finally
            {
                foreach (var entry in saved)
                    Set(entry.Key, entry.Value);
            }
        }
    }
}
