using Syncfusion.Windows.Tools.Controls;

namespace GartaTix.Controls
{
    /// <summary>
    /// The Table tab's split button for opening files.
    /// </summary>
    public class FileOpenGallerySplitButton : SplitButton
    {
    }
}
