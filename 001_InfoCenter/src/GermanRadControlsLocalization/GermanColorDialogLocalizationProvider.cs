/*
 * Supplies German text for the Telerik color dialog by overriding the provider's string lookup.
 * The constructor fills one dictionary: the dialog's buttons, tabs, caption and labels get German
 * text, and each listed color or system-color name maps to itself. GetLocalizedString checks that
 * dictionary first and asks the base provider only for ids it lacks. If the result is null or
 * empty, the id itself is returned. After the constructor, the class's own methods only read the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.Localization;

namespace GermanRadControlsLocalization
{
	/// <summary>
	/// Each id this class knows is answered from its own table, so the base color dialog provider
	/// is reached only for ids outside that table.
	/// </summary>
	public class GermanColorDialogLocalizationProvider:ColorDialogLocalizationProvider
	{
		/// <summary>
		/// Maps a localization id to its display text. It is protected, so a subclass can add or
		/// replace entries after this constructor has run. Assignment through the indexer
		/// overwrites an existing key instead of throwing, so a repeated id keeps its last value.
		/// </summary>
		protected System.Collections.Generic.Dictionary<string, string> dict;

		/// <summary>
		/// Builds the whole table eagerly, so it is complete before the instance is handed to any
		/// caller.
		/// </summary>
		public GermanColorDialogLocalizationProvider()
		{
			dict = new System.Collections.Generic.Dictionary<string, string>();

			// Ids starting with "ColorDialog" name the dialog's own controls. These are the only
			// entries whose value differs from the key.
			dict["ColorDialogAddCustomColorButton"] = "Farbe merken";
			dict["ColorDialogBasicTab"] = "Standard";
			dict["ColorDialogCancelButton"] = "Abbrechen";
			dict["ColorDialogCaption"] = "Farben";
			dict["ColorDialogCurrentColorLabel"] = "Aktuell";
			dict["ColorDialogNewColorLabel"] = "Neu";
			dict["ColorDialogOKButton"] = "OK";
			dict["ColorDialogProfessionalTab"] = "Alle Farben";
			dict["ColorDialogSystemTab"] = "System";
			dict["ColorDialogWebTab"] = "Web";

			// Adding system colors ...
			dict["ActiveBorder"] = "ActiveBorder";
			dict["ActiveCaption"] = "ActiveCaption";
			dict["ActiveCaptionText"] = "ActiveCaptionText";
			// Keeping a color name mapped to itself still matters. The lookup finds it here and
			// never consults the base provider, so the dialog shows the English name rather than
			// whatever the base text would be.
			dict["AliceBlue"] = "AliceBlue";
			dict["AntiqueWhite"] = "AntiqueWhite";
			dict["AppWorkspace"] = "AppWorkspace";
			dict["Aqua"] = "Aqua";
			dict["Aquamarine"] = "Aquamarine";
			dict["Azure"] = "Azure";
			dict["Beige"] = "Beige";
			dict["Bisque"] = "Bisque";
			dict["Black"] = "Black";
			dict["BlanchedAlmond"] = "BlanchedAlmond";
			dict["Blue"] = "Blue";
			dict["BlueViolet"] = "BlueViolet";
			dict["Brown"] = "Brown";
			dict["BurlyWood"] = "BurlyWood";
			dict["ButtonFace"] = "ButtonFace";
			dict["ButtonHighlight"] = "ButtonHighlight";
			dict["ButtonShadow"] = "ButtonShadow";
			dict["CadetBlue"] = "CadetBlue";
			dict["Chartreuse"] = "Chartreuse";
			dict["Chocolate"] = "Chocolate";
			dict["Control"] = "Control";
			dict["ControlDark"] = "ControlDark";
			dict["ControlDarkDark"] = "ControlDarkDark";
			dict["ControlLight"] = "ControlLight";
			dict["ControlLightLight"] = "ControlLightLight";
			dict["ControlText"] = "ControlText";
			dict["Coral"] = "Coral";
			dict["CornflowerBlue"] = "CornflowerBlue";
			dict["Cornsilk"] = "Cornsilk";
			dict["Crimson"] = "Crimson";
			dict["Cyan"] = "Cyan";
			dict["DarkBlue"] = "DarkBlue";
			dict["DarkCyan"] = "DarkCyan";
			dict["DarkGoldenrod"] = "DarkGoldenrod";
			dict["DarkGray"] = "DarkGray";
			dict["DarkGreen"] = "DarkGreen";
			dict["DarkKhaki"] = "DarkKhaki";
			dict["DarkMagenta"] = "DarkMagenta";
			dict["DarkOliveGreen"] = "DarkOliveGreen";
			dict["DarkOrange"] = "DarkOrange";
			dict["DarkOrchid"] = "DarkOrchid";
			dict["DarkRed"] = "DarkRed";
			dict["DarkSalmon"] = "DarkSalmon";
			dict["DarkSeaGreen"] = "DarkSeaGreen";
			dict["DarkSlateBlue"] = "DarkSlateBlue";
			dict["DarkSlateGray"] = "DarkSlateGray";
			dict["DarkTurquoise"] = "DarkTurquoise";
			dict["DarkViolet"] = "DarkViolet";
			dict["DeepPink"] = "DeepPink";
			dict["DeepSkyBlue"] = "DeepSkyBlue";
			dict["Desktop"] = "Desktop";
			dict["DimGray"] = "DimGray";
			dict["DodgerBlue"] = "DodgerBlue";
			dict["Firebrick"] = "Firebrick";
			dict["FloralWhite"] = "FloralWhite";
			dict["ForestGreen"] = "ForestGreen";
			dict["Fuchsia"] = "Fuchsia";
			dict["Gainsboro"] = "Gainsboro";
			dict["GhostWhite"] = "GhostWhite";
			dict["Gold"] = "Gold";
			dict["Goldenrod"] = "Goldenrod";
			dict["GradientActiveCaption"] = "GradientActiveCaption";
			dict["GradientInactiveCaption"] = "GradientInactiveCaption";
			dict["Gray"] = "Gray";
			dict["GrayText"] = "GrayText";
			dict["Green"] = "Green";
			dict["GreenYellow"] = "GreenYellow";
			dict["Highlight"] = "Highlight";
			dict["HighlightText"] = "HighlightText";
			dict["Honeydew"] = "Honeydew";
			dict["HotPink"] = "HotPink";
			dict["HotTrack"] = "HotTrack";
			dict["InactiveBorder"] = "InactiveBorder";
			dict["InactiveCaption"] = "InactiveCaption";
			dict["InactiveCaptionText"] = "InactiveCaptionText";
			dict["IndianRed"] = "IndianRed";
			dict["Indigo"] = "Indigo";
			dict["Info"] = "Info";
			dict["InfoText"] = "InfoText";
			dict["Ivory"] = "Ivory";
			dict["Khaki"] = "Khaki";
			dict["Lavender"] = "Lavender";
			dict["LavenderBlush"] = "LavenderBlush";
			dict["LawnGreen"] = "LawnGreen";
			dict["LemonChiffon"] = "LemonChiffon";
			dict["LightBlue"] = "LightBlue";
			dict["LightCoral"] = "LightCoral";
			dict["LightCyan"] = "LightCyan";
			dict["LightGoldenrodYellow"] = "LightGoldenrodYellow";
			dict["LightGray"] = "LightGray";
			dict["LightGreen"] = "LightGreen";
			dict["LightPink"] = "LightPink";
			dict["LightSalmon"] = "LightSalmon";
			dict["LightSeaGreen"] = "LightSeaGreen";
			dict["LightSkyBlue"] = "LightSkyBlue";
			dict["LightSlateGray"] = "LightSlateGray";
			dict["LightSteelBlue"] = "LightSteelBlue";
			dict["LightYellow"] = "LightYellow";
			dict["Lime"] = "Lime";
			dict["LimeGreen"] = "LimeGreen";
			dict["Linen"] = "Linen";
			dict["Magenta"] = "Magenta";
			dict["Maroon"] = "Maroon";
			dict["MediumAquamarine"] = "MediumAquamarine";
			dict["MediumBlue"] = "MediumBlue";
			dict["MediumOrchid"] = "MediumOrchid";
			dict["MediumPurple"] = "MediumPurple";
			dict["MediumSeaGreen"] = "MediumSeaGreen";
			dict["MediumSlateBlue"] = "MediumSlateBlue";
			dict["MediumSpringGreen"] = "MediumSpringGreen";
			dict["MediumTurquoise"] = "MediumTurquoise";
			dict["MediumVioletRed"] = "MediumVioletRed";
			dict["Menu"] = "Menu";
			dict["MenuBar"] = "MenuBar";
			dict["MenuHighlight"] = "MenuHighlight";
			dict["MenuText"] = "MenuText";
			dict["MidnightBlue"] = "MidnightBlue";
			dict["MintCream"] = "MintCream";
			dict["MistyRose"] = "MistyRose";
			dict["Moccasin"] = "Moccasin";
			dict["NavajoWhite"] = "NavajoWhite";
			dict["Navy"] = "Navy";
			dict["OldLace"] = "OldLace";
			dict["Olive"] = "Olive";
			dict["OliveDrab"] = "OliveDrab";
			dict["Orange"] = "Orange";
			dict["OrangeRed"] = "OrangeRed";
			dict["Orchid"] = "Orchid";
			dict["PaleGoldenrod"] = "PaleGoldenrod";
			dict["PaleGreen"] = "PaleGreen";
			dict["PaleTurquoise"] = "PaleTurquoise";
			dict["PaleVioletRed"] = "PaleVioletRed";
			dict["PapayaWhip"] = "PapayaWhip";
			dict["PeachPuff"] = "PeachPuff";
			dict["Peru"] = "Peru";
			dict["Pink"] = "Pink";
			dict["Plum"] = "Plum";
			dict["PowderBlue"] = "PowderBlue";
			dict["Purple"] = "Purple";
			dict["Red"] = "Red";
			dict["RosyBrown"] = "RosyBrown";
			dict["RoyalBlue"] = "RoyalBlue";
			dict["SaddleBrown"] = "SaddleBrown";
			dict["Salmon"] = "Salmon";
			dict["SandyBrown"] = "SandyBrown";
			dict["ScrollBar"] = "ScrollBar";
			dict["SeaGreen"] = "SeaGreen";
			dict["SeaShell"] = "SeaShell";
			dict["Sienna"] = "Sienna";
			dict["Silver"] = "Silver";
			dict["SkyBlue"] = "SkyBlue";
			dict["SlateBlue"] = "SlateBlue";
			dict["SlateGray"] = "SlateGray";
			dict["Snow"] = "Snow";
			dict["SpringGreen"] = "SpringGreen";
			dict["SteelBlue"] = "SteelBlue";
			dict["Tan"] = "Tan";
			dict["Teal"] = "Teal";
			dict["Thistle"] = "Thistle";
			dict["Tomato"] = "Tomato";
			dict["Transparent"] = "Transparent";
			dict["Turquoise"] = "Turquoise";
			dict["Violet"] = "Violet";
			dict["Wheat"] = "Wheat";
			dict["White"] = "White";
			dict["WhiteSmoke"] = "WhiteSmoke";
			dict["Window"] = "Window";
			dict["WindowFrame"] = "WindowFrame";
			dict["WindowText"] = "WindowText";
			dict["Yellow"] = "Yellow";
			dict["YellowGreen"] = "YellowGreen";

			// Only marks the instance as reachable up to this point; it has no effect on the
			// table's contents.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The German text for the id; otherwise the base text, or the id itself.
		/// </summary>
		public override string GetLocalizedString(string id)
		{
			string str;
			// Dictionary.TryGetValue throws ArgumentNullException for a null id, so a null id
			// never reaches the fallback. Example: "ColorDialogCaption" is found and yields
			// "Farben"; an id not added above goes to base.GetLocalizedString.
			if (!dict.TryGetValue(id, out str))
				str = base.GetLocalizedString(id);
			// Guards against a fallback that has no text. For example, if the base returns "" for
			// an unknown id "X", the caller gets "X" back instead of a blank label.
			return string.IsNullOrEmpty(str) ? id : str;
		}
	}
}
