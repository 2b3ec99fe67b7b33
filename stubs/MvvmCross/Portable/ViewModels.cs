// Replacement for MvvmCross's view models, navigation requests and application start
// (Cirrious.MvvmCross.ViewModels) and the view dispatcher (Cirrious.MvvmCross.Views).
namespace Cirrious.MvvmCross.Views
{
    using Cirrious.MvvmCross.ViewModels;

    /// <summary>
    /// Registered by the platform: presents a request on the UI thread, whatever thread asks.
    /// </summary>
    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);
    }
}

namespace Cirrious.MvvmCross.ViewModels
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.Views;

    public interface IMvxViewModel
    {
        void Start();
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; set; }
    }

    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    /// <summary>
    /// Builds view models: constructor injection, Init by parameter name, then Start.
    /// </summary>
    public static class MvxViewModelLoader
    {
        public static IMvxViewModel LoadViewModel(MvxViewModelRequest request, object parameterValues = null)
        {
            var instanceRequest = request as MvxViewModelInstanceRequest;
            if (instanceRequest != null)
            {
                return instanceRequest.ViewModelInstance;
            }
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            var init = request.ViewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == "Init" && m.ReturnType == typeof(void));
            if (init != null)
            {
                var args = init.GetParameters().Select(p => ParameterValue(p, parameterValues)).ToArray();
                try
                {
                    init.Invoke(viewModel, args);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            viewModel.Start();
            return viewModel;
        }

        private static object ParameterValue(ParameterInfo parameter, object values)
        {
            var property = values == null ? null : values.GetType().GetProperties()
                .FirstOrDefault(p => string.Equals(p.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
            var value = property == null ? null : property.GetValue(values);
            var type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.ToString(), true);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Something that can ask to show a view model.
    /// </summary>
    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), parameterValuesObject);
        }

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null)
        {
            // The view model is built, given its Init values and started here, on the calling
            // thread, before the dispatcher sees it. MvvmCross instead hands the dispatcher a type
            // request with the parameters, and the view loads the view model later.
            var viewModel = MvxViewModelLoader.LoadViewModel(new MvxViewModelRequest(viewModelType), parameterValuesObject);
            return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelInstanceRequest(viewModel));
        }
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public virtual void Start()
        {
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
        {
            // The hint is passed on as Init parameter values. MvvmCross's default app start
            // ignores the hint.
            ShowViewModel<TViewModel>(hint);
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    /// <summary>
    /// The app: Initialize registers its services and its start.
    /// </summary>
    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            RegisterAppStart(new MvxAppStart<TViewModel>());
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton(appStart);
        }
    }
}
