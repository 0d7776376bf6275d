/*
 * Tests the RenviRa flight plugin by driving it frame by frame and reading back the images it
 * draws. Start puts a fresh vessel in flight and starts a plugin, and Frame feeds a click or drag
 * through the static GUI state, then runs Update, OnGUI and the window pass. Open builds on both
 * to get a visible panel. Line turns the drawn images on one panel row into text so the expected
 * readouts can be written as strings.
 */
using System.Collections.Generic;
using System.Linq;
using AlleVel;
using UnityEngine;
using Xunit;

// One class, since the engine stand-in's GUI state is static.
public class RenviRaTests
{
	/// <summary>
	/// Replaced on every Start, so tests set its fields after Open and before the frame they check.
	/// </summary>
	private static Vessel vessel;

	// A flight start as the game does it.
	private static RenviRa Start()
	{
		// Set before plugin.Start so the plugin finds this vessel as the active one.
		vessel = FlightGlobals.ActiveVessel = new Vessel();
		var plugin = new RenviRa();
		plugin.Start();
		return plugin;
	}

	// A frame as the engine runs it: Update, OnGUI, then the window pass.
	private static List<(Texture image, Rect place)> Frame(RenviRa plugin, float[] click = null, float[] drag = null)
	{
		// Frame hands back GUI.Drawn itself, so a result must be read before the next Frame clears
		// it.
		GUI.Drawn.Clear();
		GUI.Click = click;
		GUI.Drag = drag;
		plugin.Update();
		plugin.OnGUI();
		GUI.EndFrame();
		return GUI.Drawn;
	}

	private static float[] Icon(RenviRa plugin)
	{
		// One pixel inside the icon's top-left corner: with the icon at 40,40 the click lands at
		// 41,41.
		return new float[] { plugin.iconXpos + 1, plugin.iconYpos + 1 };
	}

	private static Rect? Panel(List<(Texture image, Rect place)> drawn)
	{
		// Null when no panel was drawn; SingleOrDefault throws if it was drawn twice.
		return drawn.Where(item => item.image.name == "background_panel").Select(item => (Rect?)item.place).SingleOrDefault();
	}

	private static RenviRa Open()
	{
		var plugin = Start();
		// The panel may already be open from saved state, so the icon is clicked only when the
		// first frame shows none.
		if (Panel(Frame(plugin)) == null)
		{
			Frame(plugin, Icon(plugin));
		}
		return plugin;
	}

	// The panel's line n: its light, then its cells left to right (' ' for blank), other images as [name].
	private static string Line(List<(Texture image, Rect place)> drawn, int n)
	{
		var panel = Panel(drawn).Value;
		// Images on the light row come first, then those on the readout row ordered by x, so the
		// light always leads the string.
		var names = drawn.Where(item => item.place.y == panel.y + RenviRa.lightYpos + n * RenviRa.LineHeight).Concat(drawn.Where(item => item.place.y == panel.y + RenviRa.lcdYpos + n * RenviRa.LineHeight).OrderBy(item => item.place.x)).Select(item => item.image.name);
		return string.Concat(names.Select(name => name == "blank" ? " " : name == "minus" ? "-" : name == "dot" ? "." : name.Length == 1 ? name : "[" + name + "]"));
	}

	[Fact]
	public void StartLoadsImagesAndSettings()
	{
		var plugin = Start();
		var images = new Texture[] { RenviRa.iconOn, RenviRa.iconOff, RenviRa.panelBackGround, RenviRa.blankCharacter, RenviRa.minusCharacter, RenviRa.dotCharacter, RenviRa.radarText };
		Assert.Equal("renvira_on renvira_off background_panel blank minus dot radar 0 1 2 3 4 5 6 7 8 9 light_on_0 light_on_1 light_on_2 light_on_3 light_on_4", string.Join(" ", images.Concat(plugin.fontImages).Concat(plugin.lightImages).Select(image => image.name)));
		// The icon is always the first image drawn.
		Assert.Equal(new Rect(40, 40, 32, 32), Frame(plugin)[0].place);
	}

	[Fact]
	public void IconClickOpensAndClosesThePanel()
	{
		var plugin = Open();
		// A click on the icon closes the panel within the same frame.
		Assert.Null(Panel(Frame(plugin, Icon(plugin))));
		var drawn = Frame(plugin);
		Assert.Equal("renvira_off", drawn[0].image.name);
		Assert.Null(Panel(drawn));
		Assert.NotNull(Panel(Frame(plugin, Icon(plugin))));
		Assert.Equal("renvira_on", Frame(plugin)[0].image.name);
	}

	/// <summary>
	/// Readings are cut to three significant digits: 150.7 reads 150, 1234.6 reads 1230. Landed or
	/// below 5 reads --.
	/// </summary>
	[Theory]
	[InlineData(100f, true, "       --")]
	[InlineData(4.9f, false, "       --")]
	[InlineData(150.7f, false, "[light_on_0][radar]      150")]
	[InlineData(1234.6f, false, "[light_on_0][radar]     1230")]
	[InlineData(12345f, false, "[light_on_0][radar]    12300")]
	public void RadarAltitudeLine(float height, bool landed, string line)
	{
		var plugin = Open();
		vessel.heightFromTerrain = height;
		vessel.Landed = landed;
		Assert.Equal(line, Line(Frame(plugin), 0));
	}

	/// <summary>
	/// Longitude wraps into -180..180, so 190.5 reads -169.5. Altitude 1000001 blanks both lines.
	/// </summary>
	[Theory]
	[InlineData(-12.34567, 190.5, 15000, "[light_on_1] -12.3457", "[light_on_2]-169.5000")]
	[InlineData(45, -190, 15000, "[light_on_1]  45.0000", "[light_on_2] 170.0000")]
	[InlineData(45, 10, 1000001, "       --", "       --")]
	public void LatitudeAndLongitudeLines(double latitude, double longitude, double altitude, string latitudeLine, string longitudeLine)
	{
		var plugin = Open();
		vessel.latitude = latitude;
		vessel.longitude = longitude;
		vessel.altitude = altitude;
		var drawn = Frame(plugin);
		Assert.Equal(latitudeLine, Line(drawn, 1));
		Assert.Equal(longitudeLine, Line(drawn, 2));
	}

	/// <summary>
	/// Rounded to hundreds, 123456 reads 123500 and 98765 reads 98800. The out-of-range pairs show
	/// --.
	/// </summary>
	[Theory]
	[InlineData(123456, 98765, "[light_on_3]   123500", "[light_on_4]    98800")]
	[InlineData(2900, -100, "       --", "       --")]
	[InlineData(100000000, 100000000, "       --", "       --")]
	public void ApoapsisAndPeriapsisLines(double apoapsis, double periapsis, string apoapsisLine, string periapsisLine)
	{
		var plugin = Open();
		vessel.orbit.ApA = apoapsis;
		vessel.orbit.PeA = periapsis;
		var drawn = Frame(plugin);
		Assert.Equal(apoapsisLine, Line(drawn, 3));
		Assert.Equal(periapsisLine, Line(drawn, 4));
	}

	[Fact]
	public void DraggedPanelAndOpenStateComeBackAtTheNextFlightStart()
	{
		var plugin = Open();
		var panel = Panel(Frame(plugin)).Value;
		// The drag grabs the panel at 10,10 inside it and moves it by 30,20.
		Frame(plugin, drag: new[] { panel.x + 10, panel.y + 10, 30, 20 });
		var moved = new Rect(panel.x + 30, panel.y + 20, 152, 150);
		Assert.Equal(moved, Panel(Frame(plugin)));
		// A new plugin brings back both the moved place and the open state.
		plugin = Start();
		Assert.Equal(moved, Panel(Frame(plugin)));
		Frame(plugin, Icon(plugin));
		// Closing before the next start is remembered as well.
		Assert.Null(Panel(Frame(Start())));
	}
}
