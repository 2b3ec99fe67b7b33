// Replacement for MvvmCross's MvxNotifyPropertyChanged (Cirrious.MvvmCross.ViewModels).
namespace Cirrious.MvvmCross.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Core;

    /// <summary>
    /// Raises PropertyChanged through the registered IMvxMainThreadDispatcher, else at once.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public static void OnMainThread(Action action)
        {
            IMvxMainThreadDispatcher dispatcher;
            if (Mvx.TryResolve(out dispatcher) && dispatcher != null)
            {
                dispatcher.RequestMainThreadAction(action);
            }
            else
            {
                // With no dispatcher registered, the action runs at once on the calling thread.
                // MvvmCross skips the action when it has no dispatcher.
                action();
            }
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body as UnaryExpression;
            var member = (MemberExpression)(body != null ? body.Operand : property.Body);
            RaisePropertyChanged(member.Member.Name);
        }

        protected void RaisePropertyChanged(string whichProperty)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            OnMainThread(() =>
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, changedArgs);
                }
            });
        }
    }
}
