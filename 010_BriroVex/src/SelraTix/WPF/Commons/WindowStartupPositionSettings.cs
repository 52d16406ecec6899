/*
 * A window's position, size and state as saved between two runs.
 */
using System.Windows;

namespace SelraTix.WPF.Commons
{
    public class WindowStartupPositionSettings
    {
        public double WindowTop { get; set; }
        public double WindowLeft { get; set; }
        public double WindowHeight { get; set; }
        public double WindowWidth { get; set; }
        public WindowState WindowState { get; set; }
    }
}
