/*
 * Asks whether to save changes. Save sets DoSave and closes, Cancel closes and leaves it false,
 * and the caller reads DoSave afterwards; IsAdmin passes App.IsAdmin through.
 */
using Caliburn.Micro;

namespace LicensingDashboard.ViewModels.RMS.Dialogs
{
    public class SaveChangesViewModel : ViewModelBase
    {
        public bool DoSave { get; private set; }

        public bool IsAdmin { get { return App.IsAdmin; } }

        public void Save()
        {
            clearStatusBar(loc("Save", 10), "btnSave RMS");
            DoSave = true;
            _theView.Close();
        }

        public void Cancel()
        {
            clearStatusBar(loc("Cancel", 17), "btnCancel RMS");
            _theView.Close();
        }

        public SaveChangesViewModel()
        {
        }
    }
}
