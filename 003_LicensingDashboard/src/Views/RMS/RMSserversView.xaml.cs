/*
 * Code-behind for the RMS servers view: it sizes the server-details scroll viewer to the control's
 * height and lets the preferred-server list be reordered by dragging rows. A left-button press in
 * the list records the row under the pointer in _preferredSrcRowNdx and its server in
 * _selectedRMSserver, then starts a move drag. A drop on a different row passes both row indices
 * to the view model's MovePreferredServer. The Details and Remove handlers act on whichever server
 * the most recent press in the list recorded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.ViewModels.RMS;

namespace LicensingDashboard.Views.RMS
{
    /// <summary>
    /// Interaction logic for RMSserversView.xaml
    /// </summary>
    public partial class RMSserversView : UserControl
    {
        /// <summary>
        /// Lets row hit-testing take the pointer position from either a mouse-button event or a
        /// drag event, since both expose GetPosition relative to an element.
        /// </summary>
        public delegate Point GetPosition(IInputElement element);

        /// <summary>
        /// Row pressed last; -1 when the press hit no row, which also makes the next drop do
        /// nothing.
        /// </summary>
        private int _preferredSrcRowNdx;
        private ServerRMS _selectedRMSserver;

        public RMSserversView()
        {
            InitializeComponent();
        }

        #region Initialization

        /// <summary>
        /// Resize the Server Details Scroll Viewer to accomodate entire window size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RMSserversView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The grid's vertical offset from this control is subtracted, so the scroll viewer
            // fills the remaining height; for example, height 600 with the grid 150 down gives
            // 450.
            var relative = TranslatePoint(new Point(0, 0), gridServerDetails);
            scrollViewerServerDetails.Height = ActualHeight - System.Math.Abs(relative.Y);
        }

        #endregion

        #region Preferred Servers List Support

        /// <summary>
        /// Verify position on down-click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreferredServersItemsControl_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Get source row index
            _preferredSrcRowNdx = getCurrentRowIndex(i => e.GetPosition(i), PreferredServersItemsControl);
            if (_preferredSrcRowNdx < 0)
                return;

            // Set selected preferred server
            _selectedRMSserver = PreferredServersItemsControl.Items[_preferredSrcRowNdx] as ServerRMS;
            if (_selectedRMSserver == null)
                return;

            // Power drag/drop of preferred server
            DragDropEffects dragDropEffects = DragDropEffects.Move;
            // DoDragDrop blocks until the drag ends, so the Drop handler runs while this call is
            // still in progress.
            DragDrop.DoDragDrop(PreferredServersItemsControl, _selectedRMSserver, dragDropEffects);
        }

        private void PreferredServersItemsControl_OnDrop(object sender, DragEventArgs e)
        {
            if (_preferredSrcRowNdx < 0)
                return;

            int destinationRowNdx = getCurrentRowIndex(i => e.GetPosition(i), PreferredServersItemsControl);
            // Dropping a row back onto itself leaves the order unchanged.
            if (destinationRowNdx == _preferredSrcRowNdx)
                return;

            RMSserversViewModel vm = (this.DataContext as RMSserversViewModel);
            vm?.MovePreferredServer(_preferredSrcRowNdx, destinationRowNdx);
        }

        private void BtnDetails_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RMSserversViewModel vm = (this.DataContext as RMSserversViewModel);
            vm?.ShowPreferredLicenses(_selectedRMSserver);
        }

        private void BtnRemove_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RMSserversViewModel vm = (this.DataContext as RMSserversViewModel);
            vm?.DeletePreferredServer(_selectedRMSserver);
        }

        /// <summary>
        /// Scans the rows in order and returns the index of the first one whose bounds contain the
        /// pointer, or -1 if none does.
        /// </summary>
        private int getCurrentRowIndex(GetPosition pos, HeaderedItemsControl dg)
        {
            var currentRowIndex = -1;

            for (var i = 0; i < dg.Items.Count; i++)
            {
                var item = getRowItem(i, dg);
                if (!getMouseTargetRow(item, pos))
                    continue;

                currentRowIndex = i;
                break;
            }

            return currentRowIndex;
        }

        private bool getMouseTargetRow(Visual theTarget, GetPosition position)
        {
            // Both the bounds and the point are in the row's own coordinates, so they can be
            // compared directly.
            var rect = VisualTreeHelper.GetDescendantBounds(theTarget);
            var point = position((IInputElement) theTarget);

            return rect.Contains(point);
        }

        private ContentPresenter getRowItem(int index, HeaderedItemsControl dg)
        {
            // Row containers are only available once the generator has finished producing them.
            if (dg.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;

            var row = dg.ItemContainerGenerator.ContainerFromIndex(index);

            // A container of any type other than ContentPresenter yields null.
            return row as ContentPresenter;
        }




        #endregion

    }
}
