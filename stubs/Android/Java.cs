// Stand-in for Xamarin's Java.Lang binding types: the base object of every Android type, Java strings
// as character sequences, and the runtime exception the maps' bounds builder throws.
namespace Java.Lang
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>Base of the Android stand-in's objects; disposing does nothing.</summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>Java's CharSequence: text with spans; ToString gives the plain text.</summary>
    public interface ICharSequence : IEnumerable<char>
    {
    }

    /// <summary>A Java string wrapping a .NET one.</summary>
    public class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public override string ToString()
        {
            return _value;
        }

        public IEnumerator<char> GetEnumerator()
        {
            return _value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Java's IllegalStateException.</summary>
    public class IllegalStateException : InvalidOperationException
    {
        public IllegalStateException(string message)
            : base(message) { }
    }
}
