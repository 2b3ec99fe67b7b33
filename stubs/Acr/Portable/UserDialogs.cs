// Stand-in for Acr.UserDialogs' portable types: the dialogs interface the app calls and its
// configuration types; the device implementation lives with the Android stand-in.
namespace Acr.UserDialogs
{
    using System;

    public enum MaskType
    {
        None,
        Clear,
        Black
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public Action OnOk { get; set; }
    }

    /// <summary>
    /// A loading indicator; disposing it hides it.
    /// </summary>
    public interface IProgressDialog : IDisposable
    {
        void Hide();
    }

    public interface IUserDialogs
    {
        void Alert(AlertConfig config);
        void Alert(string message, string title = null, string okText = null);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        void Toast(string title, double seconds = 3, Action onClick = null, MaskType maskType = MaskType.Black);
    }
}
