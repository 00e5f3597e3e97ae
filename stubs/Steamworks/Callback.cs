// Stand-in for Steamworks.Callback<T> (Steamworks.NET): holds the handler of a Steam callback.
using System;

namespace Steamworks
{
    /// <summary>
    /// A registered handler for the Steam callback <typeparamref name="T"/>. Steam is not running here, so no callback
    /// ever arrives and the handler is never called; it is kept until the callback is disposed.
    /// </summary>
    public sealed class Callback<T> : IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func ?? throw new ArgumentNullException(nameof(func));
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        public void Dispose()
        {
            _func = null;
        }
    }
}
