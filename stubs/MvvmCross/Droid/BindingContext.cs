// Replacement for MvvmCross's binding contexts and fluent binding sets
// (Cirrious.MvvmCross.Binding.BindingContext: IMvxBindingContextOwner, IMvxBindingContext,
// MvxBindingContext, MvxFluentBindingDescriptionSet, MvxFluentBindingDescription).
namespace Cirrious.MvvmCross.Binding.BindingContext
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Cirrious.CrossCore.Converters;

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>
    /// Only two members here; MvvmCross's IMvxBindingContext also declares members for registering
    /// and delaying bindings, which this stub leaves out.
    /// </summary>
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        void ClearAllBindings();
    }

    /// <summary>
    /// Holds a view's bindings; a new DataContext rebinds them all.
    /// </summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<MvxBinding> _bindings = new List<MvxBinding>();
        private object _dataContext;

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (ReferenceEquals(_dataContext, value))
                {
                    return;
                }
                _dataContext = value;
                foreach (var binding in _bindings.ToArray())
                {
                    binding.SetSource(value);
                }
            }
        }

        internal void Add(MvxBinding binding)
        {
            _bindings.Add(binding);
            binding.SetSource(_dataContext);
        }

        public void ClearAllBindings()
        {
            foreach (var binding in _bindings)
            {
                binding.Dispose();
            }
            _bindings.Clear();
        }
    }

    /// <summary>
    /// Bindings described in code: Bind(target).For(target property).To(source path), then Apply().
    /// </summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _owner;
        private readonly List<IMvxFluentBindingDescription> _descriptions = new List<IMvxFluentBindingDescription>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            _descriptions.Add(description);
            return description;
        }

        public void Apply()
        {
            // The cast throws InvalidCastException when the owner's context is any other
            // IMvxBindingContext, whereas MvvmCross applies a binding set through the interface
            // itself.
            var context = (MvxBindingContext)_owner.BindingContext;
            foreach (var description in _descriptions)
            {
                context.Add(description.CreateBinding());
            }
            _descriptions.Clear();
        }
    }

    internal interface IMvxFluentBindingDescription
    {
        MvxBinding CreateBinding();
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentBindingDescription where TTarget : class
    {
        private readonly TTarget _target;
        private string _targetName;
        private string _sourcePath = ".";
        private IMvxValueConverter _converter;
        private object _converterParameter;

        public MvxFluentBindingDescription(TTarget target)
        {
            _target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            _targetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            return For(MvxBindingEngine.PathOf(targetPropertyPath.Body));
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
        {
            _sourcePath = sourcePropertyPath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            return To(MvxBindingEngine.PathOf(sourcePropertyPath.Body));
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            _converter = converter;
            _converterParameter = converterParameter;
            return this;
        }

        MvxBinding IMvxFluentBindingDescription.CreateBinding()
        {
            return new MvxBinding(_target, _targetName, _sourcePath, _converter, _converterParameter);
        }
    }
}
