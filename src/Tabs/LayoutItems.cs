/*
 * Holds three mutable string properties with no logic; each starts null.
 */
namespace GartaTix.Tabs
{
    internal class LayoutItems
    {
        public string Name { get; set; }
        public string WindowId { get; set; }
        public string Icon { get; set; }
    }
}
