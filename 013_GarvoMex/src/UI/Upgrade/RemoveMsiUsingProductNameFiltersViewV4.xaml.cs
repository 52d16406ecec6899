using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade
{
    public sealed partial class RemoveMsiUsingProductNameFiltersViewV4 : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveMsiUsingProductNameFiltersViewV4"/> class.
        /// </summary>
        public RemoveMsiUsingProductNameFiltersViewV4()
        {
            this.InitializeComponent();
        }
    }
}
