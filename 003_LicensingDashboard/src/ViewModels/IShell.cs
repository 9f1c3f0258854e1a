namespace LicensingDashboard.ViewModels
{
    /// <summary>
    /// MEF export contract of the screen view models.
    /// </summary>
    public interface IShell
    {
    }
}
