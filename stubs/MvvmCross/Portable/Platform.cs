// Replacement for MvvmCross's Cirrious.CrossCore.Platform trace (IMvxTrace, MvxTraceLevel,
// MvxTrace) and Cirrious.CrossCore.Core's IMvxMainThreadDispatcher.
namespace Cirrious.CrossCore.Platform
{
    using System;

    public enum MvxTraceLevel
    {
        Warning,
        Error
    }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, Func<string> message);
        void Trace(MvxTraceLevel level, string tag, string message);
        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }

    /// <summary>
    /// Writes to the IMvxTrace registered in Mvx, else to standard error.
    /// </summary>
    public static class MvxTrace
    {
        public const string Tag = "mvx";

        public static void Trace(MvxTraceLevel level, string message, params object[] args)
        {
            var text = args == null || args.Length == 0 ? message : string.Format(message, args);
            IMvxTrace trace;
            if (Mvx.TryResolve(out trace) && trace != null)
            {
                trace.Trace(level, Tag, text);
            }
            else
            {
                Console.Error.WriteLine("{0}: {1}: {2}", Tag, level, text);
            }
        }

        public static void Warning(string message, params object[] args)
        {
            Trace(MvxTraceLevel.Warning, message, args);
        }

        public static void Error(string message, params object[] args)
        {
            Trace(MvxTraceLevel.Error, message, args);
        }
    }
}

namespace Cirrious.CrossCore.Core
{
    using System;

    /// <summary>
    /// Runs an action on the UI thread; when one is registered, property and command change
    /// notifications go through it.
    /// </summary>
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action);
    }
}
