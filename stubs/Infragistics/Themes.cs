// Stand-in for the Infragistics theme classes (Infragistics.Themes), which no package registry
// serves. The vendor's theme styles can't be had, so the application theme is only held.
namespace Infragistics.Themes
{
    public static class ThemeManager
    {
        public static ThemeBase ApplicationTheme { get; set; }
    }

    public abstract class ThemeBase
    {
        public bool StyleMicrosoftControls { get; set; }
    }

    public class IgTheme : ThemeBase
    {
    }

    public class MetroTheme : ThemeBase
    {
    }

    public class MetroDarkTheme : ThemeBase
    {
    }

    public class Office2010BlueTheme : ThemeBase
    {
    }

    public class Office2013Theme : ThemeBase
    {
    }

    public class RoyalDarkTheme : ThemeBase
    {
    }

    public class RoyalLightTheme : ThemeBase
    {
    }
}
