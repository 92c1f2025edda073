using MapInfo.Application;

namespace GartaTix
{
    /// <summary>
    /// The program's start: the host application exists before the main window opens.
    /// </summary>
    public partial class App
    {
        public App()
        {
            MapInfoApplication.Instance = new MapInfoApplication();
        }
    }
}
