// Stand-in for the game, which can't be had here: only the members RenviRa calls. The host sets the
// active vessel's values; PluginConfiguration keeps settings in a real file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class KSPAddon: Attribute
{
	public enum Startup
	{
		Flight
	}

	public Startup startup;

	public KSPAddon(Startup startup, bool once)
	{
		this.startup = startup;
	}
}

public static class KSPUtil
{
	/// <summary>The folder the program runs from, standing for the game's install folder.</summary>
	public static string ApplicationRootPath = AppContext.BaseDirectory;
}

public class Orbit
{
	public double ApA;
	public double PeA;
}

public class Vessel
{
	public double latitude;
	public double longitude;
	public double altitude;
	public bool Landed;
	public Orbit orbit = new Orbit();
	/// <summary>Set by the host for GetHeightFromTerrain.</summary>
	public float heightFromTerrain;

	public float GetHeightFromTerrain()
	{
		return heightFromTerrain;
	}
}

public static class FlightGlobals
{
	public static Vessel ActiveVessel;
}

namespace KSP.IO
{
	/// <summary>Settings of a plug-in in GameData/(assembly)/Plugins/PluginData/(assembly)/config.xml.</summary>
	public class PluginConfiguration
	{
		private string path;
		private Dictionary<string, object> values = new Dictionary<string, object>();

		public static PluginConfiguration CreateForType<T>()
		{
			var assembly = typeof(T).Assembly.GetName().Name;
			return new PluginConfiguration { path = KSPUtil.ApplicationRootPath + "GameData/" + assembly + "/Plugins/PluginData/" + assembly + "/config.xml" };
		}

		public void load()
		{
			foreach (var element in XElement.Load(path).Elements())
			{
				values[(string)element.Attribute("name")] = element.Name == "bool" ? (object)(bool)element : (int)element;
			}
		}

		public T GetValue<T>(string key)
		{
			return values.TryGetValue(key, out var value) ? (T)value : default(T);
		}

		public void SetValue(string key, object value)
		{
			values[key] = value;
		}

		public void save()
		{
			new XElement("config", values.Select(pair => new XElement(pair.Value is bool ? "bool" : "int", new XAttribute("name", pair.Key), pair.Value is bool on ? (on ? 1 : 0) : pair.Value))).Save(path);
		}
	}
}
