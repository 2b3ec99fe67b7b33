namespace SolroNix.Droid.Views
{
    /// <summary>
    /// What the action bar's home button shows for a screen; see MainView.SetupActionBar.
    /// </summary>
    public enum ActionBarSetupOption
    {
        ShowNavigationDrawerOnly,
        ShowNavigationUpOnly,
        HideNavigationDrawerAndHome
    }
}
