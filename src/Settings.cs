/*
 * Holds game-wide settings as static state: level grid size, hint and difficulty tuning numbers,
 * the saved difficulty and colour scheme, and colour tables for light and dark schemes. Init reads
 * the difficulty and scheme from PlayerPrefs. The difficulty and colorScheme setters write
 * PlayerPrefs and raise their change events, but only when the value actually changes. The colour
 * properties and GetColor/GetBackColor pick an entry from the light or dark table based on the
 * current scheme, so callers refresh by reading them again in an OnColorSchemeChange handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public enum ColorScheme {
	Light,
	Dark
}

public enum Difficulty {
	Easy,
	Normal,
	Hard
}

public delegate void SettingsEventHandler();

public class Settings {
	public static int levelColumns = 7;
	public static int levelRows = 7;
	/// <summary>
	/// Computed once at type initialisation as 7 × 7 = 49; assigning levelColumns or levelRows
	/// later does not update it.
	/// </summary>
	public static int levelsOnPage = levelColumns * levelRows;
	
	public static int initHintsCount = 3;
	
	public static int clearsToReduceDifficulty = 5;
	public static int pureLevelsToIncreaseDifficulty = 5;
	
	public static int addHintPeriod = 10;
	
	public static float easyDrawAccuracy = 0.6f;
	public static float normalDrawAccuracy = 0.7f;
	public static float hardDrawAccuracy = 0.8f;
	
	public static float easyPathAccuracy = 0.98f;
	public static float normalPathAccuracy = 0.98f;
	public static float hardPathAccuracy = 0.98f;
	
	/// <summary>
	/// Backing field for difficulty; Init writes it directly, so loading a saved difficulty raises
	/// no OnDifficultyChange event.
	/// </summary>
	private static Difficulty mDifficulty = Difficulty.Normal;
	
	/// <summary>
	/// Backing field for colorScheme; starts as Light, so with no saved value every colour property
	/// returns its light entry.
	/// </summary>
	private static ColorScheme mColorScheme = ColorScheme.Light;
	
	public static event SettingsEventHandler OnDifficultyChange;
	public static event SettingsEventHandler OnColorSchemeChange;
	
	#region Colors
	
	/* Light */
	
	public static Color lightBackColor = HexToColor("eae5d3");
	
	public static Color lightDisabledColor = new Color(0.5529412f, 0.5294118f, 0.4470588f, 1f);
	public static Color lightButtonColor = new Color(0.6196079f, 0.5882353f, 0.5019608f, 1f);
	
	public static Color lightTextColor = new Color(0.07058824f, 0.1647059f, 0.1882353f, 1f);
	
	public static Color lightStarColor = new Color(0.8941177f, 0.5019608f, 0.2901961f, 1f);
	public static Color lightHintColor = new Color(0.8941177f, 0.5019608f, 0.2901961f, 1f);
	
	public static Color lightFieldColor = HexToColor("f2eedf");
	public static Color lightGridColor = HexToColor("9d947d");
	public static Color lightFrameColor = new Color(0.5529412f, 0.5176471f, 0.427451f, 1f);
	
	/* Dark */
	
	public static Color darkBackColor = HexToColor("09161a");
	
	public static Color darkDisabledColor = HexToColor("4b5d62");
	public static Color darkButtonColor = HexToColor("697f87");
	
	public static Color darkTextColor = HexToColor("eee8d5");
	
	public static Color darkStarColor = HexToColor("ad922c");
	public static Color darkHintColor = HexToColor("ad922c");
	
	public static Color darkFieldColor = HexToColor("070d0f");
	public static Color darkGridColor = HexToColor("152b31");
	public static Color darkFrameColor = HexToColor("1f3b43");
	
	/* Iconic */
	
	public static List<string> colorNames = new List<string>(new string[] { "red", "orange", "yellow", "green", "nefrit", "cyan", "blue", "violet", "purple", "magenta" });
	
	/* Light */
	
	public static Color lightRedColor = HexToColor("f34b48");
	public static Color lightOrangeColor = HexToColor("e4804a");
	public static Color lightYellowColor = HexToColor("d1b443");
	public static Color lightGreenColor = HexToColor("5ec63b");
	public static Color lightNefritColor = HexToColor("31c774");
	public static Color lightCyanColor = HexToColor("3db7ad");
	public static Color lightBlueColor = HexToColor("51a0d7");
	public static Color lightVioletColor = HexToColor("997dda");
	public static Color lightPurpleColor = HexToColor("c073b6");
	public static Color lightMagentaColor = HexToColor("d66686");
	
	/* Dark */
	
	public static Color darkRedColor = HexToColor("d33937");
	public static Color darkOrangeColor = HexToColor("c26837");
	public static Color darkYellowColor = HexToColor("ad922c");
	public static Color darkGreenColor = HexToColor("42a023");
	public static Color darkNefritColor = HexToColor("17a054");
	public static Color darkCyanColor = HexToColor("219086");
	public static Color darkBlueColor = HexToColor("3c84b6");
	public static Color darkVioletColor = HexToColor("856cc0");
	public static Color darkPurpleColor = HexToColor("a35e9a");
	public static Color darkMagentaColor = HexToColor("b85370");
	
	/* Back Light */
	
	public static Color backLightRedColor = HexToColor("f79f8c");
	public static Color backLightOrangeColor = HexToColor("edc08d");
	public static Color backLightYellowColor = HexToColor("e1de89");
	public static Color backLightGreenColor = HexToColor("8cdb84");
	public static Color backLightNefritColor = HexToColor("7edcb8");
	public static Color backLightCyanColor = HexToColor("85cad1");
	public static Color backLightBlueColor = HexToColor("92b5e6");
	public static Color backLightVioletColor = HexToColor("c8ade7");
	public static Color backLightPurpleColor = HexToColor("d7a7c9");
	public static Color backLightMagentaColor = HexToColor("e59fa7");

	/* Back Dark */
	
	public static Color backDarkRedColor = HexToColor("7f3321");
	public static Color backDarkOrangeColor = HexToColor("744c21");
	public static Color backDarkYellowColor = HexToColor("68661a");
	public static Color backDarkGreenColor = HexToColor("1b6015");
	public static Color backDarkNefritColor = HexToColor("0e6040");
	public static Color backDarkCyanColor = HexToColor("135056");
	public static Color backDarkBlueColor = HexToColor("24436d");
	public static Color backDarkVioletColor = HexToColor("584073");
	public static Color backDarkPurpleColor = HexToColor("623855");
	public static Color backDarkMagentaColor = HexToColor("6e3239");
	
	#endregion
	
	/* Public methods */
	
	public static void Init() {
		/* Load settings */
		
		string key = DIFFICULTY_VAR_NAME;
		
		// A stored value that matches no enum name leaves the current difficulty unchanged.
		if (PlayerPrefs.HasKey(key)) {
			string value = PlayerPrefs.GetString(key);
			
			if (value == Difficulty.Easy.ToString()) {
				mDifficulty = Difficulty.Easy;
			} else if (value == Difficulty.Normal.ToString()) {
				mDifficulty = Difficulty.Normal;
			} else if (value == Difficulty.Hard.ToString()) {
				mDifficulty = Difficulty.Hard;
			}
		}
		
		key = COLOR_SCHEME_VAR_NAME;
		
		// Unlike difficulty, the scheme is set through the property, so loading Dark fires
		// OnColorSchemeChange and writes the same value back to PlayerPrefs, while loading Light
		// changes nothing.
		if (PlayerPrefs.HasKey(key)) {
			string value = PlayerPrefs.GetString(key);
			
			if (value == ColorScheme.Light.ToString()) {
				colorScheme = ColorScheme.Light;
			} else if (value == ColorScheme.Dark.ToString()) {
				colorScheme = ColorScheme.Dark;
			}
		}
	}
	
	public static Difficulty difficulty {
		get { return mDifficulty; }
		set {
			// Assigning the current value does nothing: no save and no event.
			if (mDifficulty != value) {
				mDifficulty = value;
				
				// The enum name is saved so that Init can match it against ToString.
				PlayerPrefs.SetString(DIFFICULTY_VAR_NAME, mDifficulty.ToString());
				
				if (OnDifficultyChange != null) {
					OnDifficultyChange();
				}
			}
		}
	}
	
	public static ColorScheme colorScheme {
		get { return mColorScheme; }
		set {
			// Listeners run only after the new scheme is stored, so any colour they read inside
			// the handler already comes from the new table.
			if (mColorScheme != value) {
				mColorScheme = value;
				
				PlayerPrefs.SetString(COLOR_SCHEME_VAR_NAME, mColorScheme.ToString());
				
				if (OnColorSchemeChange != null) {
					OnColorSchemeChange();
				}
			}
		}
	}
	
	public static Color backColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkBackColor : lightBackColor;
		}
	}
	
	public static Color disabledColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkDisabledColor : lightDisabledColor;
		}
	}
	
	public static Color buttonColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkButtonColor : lightButtonColor;
		}
	}
	
	public static Color textColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkTextColor : lightTextColor;
		}
	}
	
	public static Color starColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkStarColor : lightStarColor;
		}
	}
	
	public static Color hintColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkHintColor : lightHintColor;
		}
	}
	
	public static Color fieldColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkFieldColor : lightFieldColor;
		}
	}
	
	public static Color gridColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkGridColor : lightGridColor;
		}
	}
	
	public static Color frameColor {
		get {
			return colorScheme == ColorScheme.Dark ? darkFrameColor : lightFrameColor;
		}
	}
	
	/// <summary>
	/// The match ignores case through ToLower, so "Magenta" and "magenta" give the same result. A
	/// name outside colorNames falls to the default branch and returns white. A null name throws on
	/// ToLower.
	/// </summary>
	public static Color GetColor(string name) {
		Color color = Color.white;
		
		if (colorScheme == ColorScheme.Dark) {
			switch (name.ToLower()) {
			default:			break;
				
			case "red":			color = darkRedColor;			break;
			case "orange":		color = darkOrangeColor;		break;
			case "yellow":		color = darkYellowColor;		break;
			case "green":		color = darkGreenColor;			break;
			case "nefrit":		color = darkNefritColor;		break;
			case "cyan":		color = darkCyanColor;			break;
			case "blue":		color = darkBlueColor;			break;
			case "violet":		color = darkVioletColor;		break;
			case "purple":		color = darkPurpleColor;		break;
			case "magenta":		color = darkMagentaColor;		break;
			}
		} else {
			switch (name.ToLower()) {
			default:			break;
				
			case "red":			color = lightRedColor;			break;
			case "orange":		color = lightOrangeColor;		break;
			case "yellow":		color = lightYellowColor;		break;
			case "green":		color = lightGreenColor;		break;
			case "nefrit":		color = lightNefritColor;		break;
			case "cyan":		color = lightCyanColor;			break;
			case "blue":		color = lightBlueColor;			break;
			case "violet":		color = lightVioletColor;		break;
			case "purple":		color = lightPurpleColor;		break;
			case "magenta":		color = lightMagentaColor;		break;
			}
		}
		
		return color;
	}
	
	/// <summary>
	/// Has the same lookup rules as GetColor but uses the background tables; an unknown name
	/// likewise returns white.
	/// </summary>
	public static Color GetBackColor(string name) {
		Color color = Color.white;
		
		if (colorScheme == ColorScheme.Dark) {
			switch (name.ToLower()) {
			default:			break;
				
			case "red":			color = backDarkRedColor;		break;
			case "orange":		color = backDarkOrangeColor;	break;
			case "yellow":		color = backDarkYellowColor;	break;
			case "green":		color = backDarkGreenColor;		break;
			case "nefrit":		color = backDarkNefritColor;	break;
			case "cyan":		color = backDarkCyanColor;		break;
			case "blue":		color = backDarkBlueColor;		break;
			case "violet":		color = backDarkVioletColor;	break;
			case "purple":		color = backDarkPurpleColor;	break;
			case "magenta":		color = backDarkMagentaColor;	break;
			}
		} else {
			switch (name.ToLower()) {
			default:			break;
				
			case "red":			color = backLightRedColor;		break;
			case "orange":		color = backLightOrangeColor;	break;
			case "yellow":		color = backLightYellowColor;	break;
			case "green":		color = backLightGreenColor;	break;
			case "nefrit":		color = backLightNefritColor;	break;
			case "cyan":		color = backLightCyanColor;		break;
			case "blue":		color = backLightBlueColor;		break;
			case "violet":		color = backLightVioletColor;	break;
			case "purple":		color = backLightPurpleColor;	break;
			case "magenta":		color = backLightMagentaColor;		break;
			}
		}
		
		return color;
	}
	
	/// <summary>
	/// Reads the first six characters as two-digit hex pairs in red, green, blue order and ignores
	/// anything after them. For example, "ff8000" gives r=255, g=128, b=0, or about (1.0, 0.502,
	/// 0.0). Alpha is always 1, and input shorter than six characters throws.
	/// </summary>
	public static Color HexToColor(string hex) {
		int r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		int g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		int b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		
		Color color = new Color(r / 255.0f, g / 255.0f, b / 255.0f, 1f);
		
		return color;
	}
	
	private const string DIFFICULTY_VAR_NAME = "Difficulty";
	
	private const string COLOR_SCHEME_VAR_NAME = "ColorScheme";
}
