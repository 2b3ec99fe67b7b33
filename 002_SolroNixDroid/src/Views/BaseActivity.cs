/*
 * An empty MvxActivity subclass, adding no behaviour of its own.
 */
using Android.App;
using Android.Content;
using Android.Support.V7.App;

using Cirrious.MvvmCross.Droid.Views;

using SolroNix.Droid.Views;

namespace SolroNix.Droid.Views
{
    public class BaseActivity : MvxActivity
    {
    }
}
