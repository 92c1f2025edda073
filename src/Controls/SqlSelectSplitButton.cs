using Syncfusion.Windows.Tools.Controls;

namespace GartaTix.Controls
{
    /// <summary>
    /// The Table tab's split button for SQL selections.
    /// </summary>
    public class SqlSelectSplitButton : SplitButton
    {
    }
}
