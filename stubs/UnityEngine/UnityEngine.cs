// Stand-in for the Unity engine, which can't be had here: only the members RenviRa calls. It shows
// nothing on screen; GUI records what each frame drew and takes the host's click and drag for the mouse.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class MonoBehaviour
	{
	}

	public class GUIStyle
	{
	}

	public enum TextureFormat
	{
		RGBA32
	}

	public class Texture
	{
		public string name = "";
		public int width;
		public int height;
	}

	public class Texture2D: Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin
		{
			get { return x; }
		}

		public float yMin
		{
			get { return y; }
		}
	}

	public static class Mathf
	{
		/// <summary>Nearest whole number, .5 to the even one.</summary>
		public static float Round(float f)
		{
			return (float)Math.Round(f, MidpointRounding.ToEven);
		}
	}

	public class WWW
	{
		private string path;

		public WWW(string url)
		{
			path = url.Substring("file://".Length);
		}

		/// <summary>Takes the PNG file's size from its header and its file name; a missing file throws.</summary>
		public void LoadImageIntoTexture(Texture2D texture)
		{
			var bytes = File.ReadAllBytes(path);
			texture.width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
			texture.height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			texture.name = Path.GetFileNameWithoutExtension(path);
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		/// <summary>What this frame drew and where on screen; the host reads and clears it.</summary>
		public static List<(Texture image, Rect place)> Drawn = new List<(Texture image, Rect place)>();
		/// <summary>Set by the host: the frame's click (x, y).</summary>
		public static float[] Click;
		/// <summary>Set by the host: the frame's drag (x, y where it starts, dx, dy).</summary>
		public static float[] Drag;
		private static List<(int id, Rect rect, WindowFunction func)> windows = new List<(int id, Rect rect, WindowFunction func)>();
		private static Dictionary<int, Rect> moved = new Dictionary<int, Rect>();
		private static (int id, Rect rect) current;

		public static void DrawTexture(Rect position, Texture image)
		{
			Drawn.Add((image, new Rect(position.x + current.rect.x, position.y + current.rect.y, position.width, position.height)));
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			DrawTexture(position, image);
			return Inside(position, Click);
		}

		/// <summary>Draws the window now and runs func at EndFrame; an earlier frame's drag moved it.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, Texture image, GUIStyle style)
		{
			if (moved.TryGetValue(id, out var rect))
			{
				clientRect = rect;
				moved.Remove(id);
			}
			DrawTexture(clientRect, image);
			windows.Add((id, clientRect, func));
			return clientRect;
		}

		public static void DragWindow()
		{
			if (Inside(current.rect, Drag))
			{
				moved[current.id] = new Rect(current.rect.x + Drag[2], current.rect.y + Drag[3], current.rect.width, current.rect.height);
			}
		}

		/// <summary>Called by the host after OnGUI: runs the windows' functions, then forgets the click and drag.</summary>
		public static void EndFrame()
		{
			foreach (var window in windows)
			{
				current = (window.id, window.rect);
				window.func(window.id);
			}
			windows.Clear();
			current = default;
			Click = null;
			Drag = null;
		}

		private static bool Inside(Rect rect, float[] point)
		{
			return point != null && point[0] >= rect.x && point[0] < rect.x + rect.width && point[1] >= rect.y && point[1] < rect.y + rect.height;
		}
	}
}
