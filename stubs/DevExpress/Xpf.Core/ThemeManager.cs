// Stand-in for DevExpress.Xpf.Core.ThemeManager and Theme: the application theme's name is kept; the
// stand-in controls are plain WPF controls, so there is nothing of DevExpress's to restyle.
namespace DevExpress.Xpf.Core
{
    public static class ThemeManager
    {
        public static string ApplicationThemeName { get; set; }
    }

    public class Theme
    {
        Theme(string name) { Name = name; }
        public string Name { get; }
        public static Theme LightGray { get; } = new Theme("LightGray");
    }
}
