using System;

namespace FenleLix.Classes
{
    /// <summary>
    /// Holds the project's change time as it was when the project was last opened or saved; a
    /// later change time means unsaved changes.
    /// </summary>
    public class ProjectModificationTracker
    {
        public DateTime LastProjectChangesTime { get; set; }
    }
}
