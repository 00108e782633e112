// Stand-in for the Infragistics appearance object and the defaultable boolean (Infragistics.Win).
using System.Drawing;

namespace Infragistics.Win
{
    /// <summary>A true/false setting that can also be left to the control's default.</summary>
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>Look of an element; only the image is used.</summary>
    public class Appearance
    {
        public Image Image { get; set; }
    }
}
