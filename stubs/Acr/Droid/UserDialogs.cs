// Stand-in for Acr.UserDialogs' Android implementation (UserDialogsImpl) and Acr.MvvmCross's
// UserDialogs plugin loader: alerts, loading and toasts are shown on the device's screen.
namespace Acr.UserDialogs
{
    using System;
    using Android.App;

    /// <summary>
    /// Dialogs on the device: an alert waits for its button, loading shows as progress.
    /// </summary>
    public class UserDialogsImpl : IUserDialogs
    {
        private IProgressDialog _loading;

        public void Alert(AlertConfig config)
        {
            Device.Current.ShowDialog(config.Title, config.Message, new[] { config.OkText ?? "Ok" }, _ => config.OnOk?.Invoke());
        }

        public void Alert(string message, string title = null, string okText = null)
        {
            Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" });
        }

        /// <summary>
        /// This stub ignores onCancel and cancelText, so no cancel button appears; the library's
        /// Loading adds a cancel option when onCancel is given.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            var dialog = new ProgressDialog { Title = title };
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            HideLoading();
            _loading = Loading(title);
        }

        public void HideLoading()
        {
            _loading?.Hide();
            _loading = null;
        }

        /// <summary>
        /// This stub shows only the title and ignores seconds, onClick and maskType; the library's
        /// toast stays up for the given seconds and can react to a tap.
        /// </summary>
        public void Toast(string title, double seconds = 3, Action onClick = null, MaskType maskType = MaskType.Black)
        {
            Device.Current.ShowToast(title);
        }

        private sealed class ProgressDialog : IProgressDialog
        {
            private string _title;

            public string Title
            {
                get { return _title; }
                set
                {
                    _title = value;
                    if (IsShowing)
                    {
                        Device.Current.ShowProgress(value);
                    }
                }
            }

            public bool IsShowing { get; private set; }

            public void Show()
            {
                IsShowing = true;
                Device.Current.ShowProgress(_title);
            }

            public void Hide()
            {
                if (IsShowing)
                {
                    IsShowing = false;
                    Device.Current?.HideProgress();
                }
            }

            public void Dispose()
            {
                Hide();
            }
        }
    }
}

namespace Acr.MvvmCross.Plugins.UserDialogs
{
    using Acr.UserDialogs;
    using Cirrious.CrossCore;

    /// <summary>
    /// Registers the device's IUserDialogs.
    /// </summary>
    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IUserDialogs>())
            {
                Mvx.RegisterSingleton<IUserDialogs>(new UserDialogsImpl());
            }
        }
    }
}
