// Stands in for the game's flight scene: starts the plug-in's flight add-ons, sets the active vessel
// from the arguments (lat=, lon=, alt=, height=, apa=, pea=, landed=0 or 1) and runs a frame for each
// frame, click=X,Y or drag=X,Y,DX,DY argument, printing what the frame drew, a line for each row.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

var addons = typeof(AlleVel.RenviRa).Assembly.GetTypes()
	.Where(type => type.GetCustomAttributes(typeof(KSPAddon), false).Any(addon => ((KSPAddon)addon).startup == KSPAddon.Startup.Flight))
	.Select(Activator.CreateInstance).ToList();
var vessel = FlightGlobals.ActiveVessel = new Vessel();
Call("Start");
foreach (var arg in args)
{
	var parts = arg.Split('=', ',');
	var numbers = parts.Skip(1).Select(number => double.Parse(number, CultureInfo.InvariantCulture)).ToArray();
	var point = numbers.Select(number => (float)number).ToArray();
	switch (parts[0])
	{
		case "lat": vessel.latitude = numbers[0]; continue;
		case "lon": vessel.longitude = numbers[0]; continue;
		case "alt": vessel.altitude = numbers[0]; continue;
		case "height": vessel.heightFromTerrain = point[0]; continue;
		case "apa": vessel.orbit.ApA = numbers[0]; continue;
		case "pea": vessel.orbit.PeA = numbers[0]; continue;
		case "landed": vessel.Landed = numbers[0] == 1; continue;
		case "click": GUI.Click = point; break;
		case "drag": GUI.Drag = point; break;
		case "frame": break;
		default: throw new ArgumentException("unknown argument: " + arg);
	}
	GUI.Drawn.Clear();
	Call("Update");
	Call("OnGUI");
	GUI.EndFrame();
	Console.WriteLine(arg);
	foreach (var row in GUI.Drawn.GroupBy(drawn => drawn.place.y).OrderBy(row => row.Key))
	{
		Console.WriteLine("  y=" + row.Key + ": " + string.Join(" ", row.OrderBy(drawn => drawn.place.x).Select(drawn => drawn.image.name + "@" + drawn.place.x)));
	}
}

void Call(string method)
{
	foreach (var addon in addons)
	{
		addon.GetType().GetMethod(method)?.Invoke(addon, null);
	}
}
