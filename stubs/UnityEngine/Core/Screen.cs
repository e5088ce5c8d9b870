// Stand-in for the engine's Screen and SystemInfo: device figures the host sets.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 320f;
	}

	public static class SystemInfo
	{
		public static int graphicsMemorySize { get; set; } = 2048;
	}
}
