// Stand-in for the engine's screen and application: a 1920x1080 display whose window size SetResolution changes;
// URLs are logged, Quit is passed to the host.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static readonly Resolution display = new Resolution { width = 1920, height = 1080 };
        public static int width { get; private set; } = display.width;
        public static int height { get; private set; } = display.height;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
        public static Resolution currentResolution => display;
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 }, display };
    }

    public static class Application
    {
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() { Debug.Log("Application.Quit"); EngineHost.QuitRequested = true; }
    }
}
