/*
 * Sends framework trace messages to the debug output, and errors also to standard error. The
 * delegate and format-argument overloads both funnel into the plain-string one, so that one
 * decides where text goes.
 */
namespace SolroNix.Droid
{
    using System;
    using System.Diagnostics;

    using Cirrious.CrossCore.Platform;

    /// <summary>
    /// Writes framework traces to the debug output; errors also go to standard error.
    /// </summary>
    public class DebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            Trace(level, tag, message());
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            Debug.WriteLine(tag + ": " + level + ": " + message);
            if (level == MvxTraceLevel.Error)
            {
                Console.Error.WriteLine(tag + ": " + message);
            }
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            // With no args the message is passed on as is, so braces in it cannot make
            // string.Format throw.
            Trace(level, tag, args.Length == 0 ? message : string.Format(message, args));
        }
    }
}
