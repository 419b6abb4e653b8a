using System.Collections.Generic;

namespace Microsoft.DVP.Configuration.Applications.Start
{
    /// <summary>
    /// The Start menu
    /// </summary>
    public class StartMenu
    {
        public PinnedApps PinnedApps;
    }

    /// <summary>
    /// The tiles pinned to the Start menu
    /// </summary>
    public class PinnedApps
    {
        public List<UWPAppTile> UWPAppTiles = new List<UWPAppTile>();
    }

    /// <summary>
    /// A tile pinned to the Start menu
    /// </summary>
    public class UWPAppTile
    {
        public PinnedApplication TileApplication;
    }

    /// <summary>
    /// The taskbar
    /// </summary>
    public class TaskBar
    {
        public List<PinnedApplication> PinnedApplications = new List<PinnedApplication>();
    }

    /// <summary>
    /// A pinned application, by app user model ID
    /// </summary>
    public class PinnedApplication
    {
        public string AppID;
    }
}
