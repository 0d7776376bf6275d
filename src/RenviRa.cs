/*
 * Draws a flight-scene readout of radar altitude, latitude, longitude, apoapsis and periapsis
 * using digit images instead of text. Start loads the images from the plugin folder and reads the
 * saved icon and panel positions. OnGUI then, on each GUI pass, draws the toggle button, shows the
 * draggable window while the panel is on, refreshes the shared fields from the active vessel and
 * saves the settings. OnWindow reads those fields and passes each value as text to MakeDigit,
 * which right-aligns it on one of five lines. Update swaps the button icon to match the toggle.
 */
using System.Globalization;
using KSP.IO;
using UnityEngine;

namespace AlleVel
{
	/// <summary>
	/// Created each time the flight scene starts, because the once flag is false.
	/// </summary>
	[KSPAddon(KSPAddon.Startup.Flight, false)]
	public class RenviRa: MonoBehaviour
	{
		/// <summary>
		/// OnDraw writes these fields from the active vessel and OnWindow reads them.
		/// </summary>
		public Vessel myship;
		public float radalt;
		public double altitude;
		/// <summary>
		/// Apoapsis and periapsis are kept rounded to hundreds of metres.
		/// </summary>
		public long apoapsis;
		public long periapsis;
		public string strNorthing;
		public string strEasting;

		// Service variables
		public static int LineHeight = 25;
		private static string iconPath = "GameData/RenviRa/Plugins/PluginData/RenviRa/";
		private static string root = KSPUtil.ApplicationRootPath.Replace("\\", "/");
		public static Texture2D iconOn = new Texture2D(32, 32, TextureFormat.RGBA32, false);
		public static Texture2D iconOff = new Texture2D(32, 32, TextureFormat.RGBA32, false);
		public static Texture2D panelIcon = new Texture2D(32, 32, TextureFormat.RGBA32, false);
		public static Texture2D panelBackGround = new Texture2D(152, 150, TextureFormat.RGBA32, false);
		public static Texture2D blankCharacter = new Texture2D(10, 14, TextureFormat.RGBA32, false);
		public static Texture2D minusCharacter = new Texture2D(10, 14, TextureFormat.RGBA32, false);
		public static Texture2D dotCharacter = new Texture2D(10, 14, TextureFormat.RGBA32, false);
		public static Texture2D radarText = new Texture2D(33, 10, TextureFormat.RGBA32, false);
		/// <summary>
		/// Holds the icon and panel positions and the toggle state; loadConfig reads it and
		/// saveConfig writes it.
		/// </summary>
		PluginConfiguration cfg = PluginConfiguration.CreateForType<RenviRa>();
		/// <summary>
		/// The index is the digit itself, so MakeDigit can pick the image with the parsed
		/// character.
		/// </summary>
		public Texture2D[] fontImages = new Texture2D[10];
		/// <summary>
		/// There is one indicator light for each of the five panel lines.
		/// </summary>
		public Texture2D[] lightImages = new Texture2D[5];
		public static int lcdXpos = 53;
		public static int lcdYpos = 17;
		public static int lightXpos = 8;
		public static int lightYpos = 15;
		public int iconXpos;
		public int iconYpos;
		/// <summary>
		/// An empty style, so the button and the window draw only their textures.
		/// </summary>
		private static GUIStyle iconStyle = new GUIStyle();

		private bool activePanel; //show panel or not
		private static Rect windowPosition;

		public void GetCoordinates(Vessel vessel)
		{
			var longitude = vessel.longitude;
			var latitude = vessel.latitude;
			
			//Convert longitude to +/- 180
			if (longitude > 180)
				longitude -= 360;
			// A single 360 shift only corrects values within one extra turn, for example 190
			// becomes -170.
			if (longitude < -180)
				longitude += 360;
			
			// The invariant culture keeps '.' as the decimal mark, which MakeDigit draws with
			// dotCharacter.
			strNorthing = latitude.ToString("0.0000", CultureInfo.InvariantCulture);
			strEasting = longitude.ToString("0.0000", CultureInfo.InvariantCulture);
		}

		public void LoadIcons()
		{
			var iconOnDataPath = new WWW("file://" + root + iconPath + "renvira_on.png");
			var iconOffDataPath = new WWW("file://" + root + iconPath + "renvira_off.png");
			var backgroundPanelPath = new WWW("file://" + root + iconPath + "background_panel.png");
			var blankCharacterPath = new WWW("file://" + root + iconPath + "blank.png");
			var minusCharacterPath = new WWW("file://" + root + iconPath + "minus.png");
			var dotCharacterPath = new WWW("file://" + root + iconPath + "dot.png");
			var radarTextPath = new WWW("file://" + root + iconPath + "radar.png");

			iconOnDataPath.LoadImageIntoTexture(iconOn);
			iconOffDataPath.LoadImageIntoTexture(iconOff);
			backgroundPanelPath.LoadImageIntoTexture(panelBackGround);
			blankCharacterPath.LoadImageIntoTexture(blankCharacter);
			minusCharacterPath.LoadImageIntoTexture(minusCharacter);
			dotCharacterPath.LoadImageIntoTexture(dotCharacter);
			radarTextPath.LoadImageIntoTexture(radarText);
			// The button shows the on icon until the first Update sets the real one.
			panelIcon = iconOn;

			for (int i = 0; i < fontImages.Length; i++)
			{
				var tex = new Texture2D(10, 14, TextureFormat.RGBA32, false);
				// The digit images are files named 0.png to 9.png.
				var path = new WWW("file://" + root + iconPath + i + ".png");
				path.LoadImageIntoTexture(tex);
				fontImages[i] = tex;
			}
			for (int i = 0; i < lightImages.Length; i++)
			{
				var tex = new Texture2D(31, 18, TextureFormat.RGBA32, false);
				var path = new WWW("file://" + root + iconPath + "light_on_" + i + ".png");
				path.LoadImageIntoTexture(tex);
				lightImages[i] = tex;
			}
		}

		public void MakeDigit(string strValue, int panelLine)
		{
			var numLen = strValue.Length;
			// The value fills the rightmost of nine 9-pixel cells, with blanks to its left. For
			// "--", 7 blanks come first and the minus signs land in cells 7 and 8.
			var blankLen = 9 - numLen;
			for (int i = 0; i < blankLen; i++)
			{
				GUI.DrawTexture(new Rect((lcdXpos + i * 9), (lcdYpos + panelLine * LineHeight), 9, 14), blankCharacter);
			}
			for (int i = 0; i < strValue.Length; i++)
			{
				var strDigit = strValue.Substring(i, 1);
				if (strDigit == "-")
				{
					GUI.DrawTexture(new Rect((lcdXpos + (i + blankLen) * 9), (lcdYpos + panelLine * LineHeight), 9, 14), minusCharacter);
				}
				else if (strDigit == ".")
				{
					GUI.DrawTexture(new Rect((lcdXpos + (i + blankLen) * 9), (lcdYpos + panelLine * LineHeight), 9, 14), dotCharacter);
				}
				else
				{
					// Any character other than '-' or '.' is parsed as a digit.
					GUI.DrawTexture(new Rect((lcdXpos + (i + blankLen) * 9), (lcdYpos + panelLine * LineHeight), 9, 14), fontImages[int.Parse(strDigit)]);
				}
			}
		}

		public void loadConfig()
		{
		
			// The file must be loaded before any GetValue call.
			cfg.load();
			iconXpos = cfg.GetValue<int>("iconxpos");
			iconYpos = cfg.GetValue<int>("iconypos");
			windowPosition = new Rect(cfg.GetValue<int>("panelxpos"), cfg.GetValue<int>("panelypos"), 152f, 150f);
			activePanel = cfg.GetValue<bool>("panelOn");
		}

		public void saveConfig()
		{
			// This runs on every GUI pass from OnDraw. The icon position is read from the file but
			// never written.
			cfg.SetValue("panelxpos", (int)windowPosition.xMin);
			cfg.SetValue("panelypos", (int)windowPosition.yMin);
			cfg.SetValue("panelOn", activePanel);
			cfg.save();
		}

		public void OnGUI()
		{
			OnDraw();
		}

		public void Start()
		{
			LoadIcons();
			loadConfig();
		}

		public void Update()
		{
			if (activePanel)
			{
				panelIcon = iconOn;
			}
			else
			{
				panelIcon = iconOff;
			}
		}

		private void OnDraw()
		{
			if (GUI.Button(new Rect(iconXpos, iconYpos, 32, 32), panelIcon, iconStyle))
			{
				if (activePanel)
				{
					activePanel = false;
				}
				else
				{
					activePanel = true;
				}
			}
			if (activePanel)
			{
				// GUI.Window returns the rectangle after any drag, and that is kept as the new
				// position.
				windowPosition = GUI.Window(1234, windowPosition, OnWindow, panelBackGround, iconStyle);
			}

			//Universal panel variables

			myship = FlightGlobals.ActiveVessel;
			// These values are read after the window call on the same pass.
			radalt = myship.GetHeightFromTerrain();
			altitude = myship.altitude;
			apoapsis = (long)myship.orbit.ApA;
			// Dividing by 100f keeps the fraction for Mathf.Round, so 123456 becomes 123500.
			apoapsis = (long)Mathf.Round(apoapsis / 100f) * 100;
			periapsis = (long)myship.orbit.PeA;
			// Periapsis gets the same rounding to hundreds as apoapsis.
			periapsis = (long)Mathf.Round(periapsis / 100f) * 100;
			GetCoordinates(myship);
			saveConfig();
		}

		private void OnWindow(int windowID)
		{
			//Window content area
			if (radalt < 5 || myship.Landed)
			{
				// Below 5 m, or when landed, dashes are shown with no radar label or light.
				MakeDigit("--", 0);
			}
			else
			{
				GUI.DrawTexture(new Rect(52, lcdYpos, 33, 10), radarText);
				GUI.DrawTexture(new Rect(lightXpos, lightYpos, 31, 18), lightImages[0]);
				if (radalt >= 200 && radalt < 5000)
				{
					// From 200 m up to 5000 m the value rounds to tens, for example 1234.6 becomes
					// 1230. At 5000 m and above it rounds to hundreds, so 12345 becomes 12300.
					radalt = Mathf.Round(radalt / 10) * 10;

				}
				if (radalt >= 5000)
				{
					radalt = Mathf.Round(radalt / 100) * 100;
				}
				// Below 200 m the int cast only truncates, so 57.8 shows as 57.
				MakeDigit(((int)radalt).ToString(), 0);
			}
			// Above 1,000,000 m of altitude, both coordinate lines show dashes.
			if (altitude > 1000000)
			{
				MakeDigit("--", 1);
				MakeDigit("--", 2);
			}
			else
			{
				MakeDigit(strNorthing, 1);
				MakeDigit(strEasting, 2);
				GUI.DrawTexture(new Rect(lightXpos, lightYpos + LineHeight, 31, 18), lightImages[1]);
				GUI.DrawTexture(new Rect(lightXpos, lightYpos + LineHeight * 2, 31, 18), lightImages[2]);
			}
			// Apoapsis is shown only from 3000 up to eight digits, so it fits the nine cells.
			if (apoapsis < 3000 || apoapsis > 99999999)
			{
				MakeDigit("--", 3);
			}
			else
			{
				MakeDigit(apoapsis.ToString(), 3);
				GUI.DrawTexture(new Rect(lightXpos, lightYpos + LineHeight * 3, 31, 18), lightImages[3]);
			}
			// A negative periapsis shows dashes.
			if (periapsis < 0 || periapsis > 99999999)
			{
				MakeDigit("--", 4);
			}
			else
			{
				MakeDigit(periapsis.ToString(), 4);
				GUI.DrawTexture(new Rect(lightXpos, lightYpos + LineHeight * 4, 31, 18), lightImages[4]);
			}

			// With no argument, the whole window area can be dragged.
			GUI.DragWindow();
		}
	}
}
