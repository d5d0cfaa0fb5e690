// Stand-in for the ToggleSwitch library (not the real one, which is not served here): a
// HorizontalToggleSwitch is a plain ToggleButton, its IsChecked bound as the views bind it.
using System.Windows.Controls.Primitives;

namespace ToggleSwitch;

public class HorizontalToggleSwitch : ToggleButton
{
}
