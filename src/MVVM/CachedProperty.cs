/*
 * A lazily cached value without change notification. Reading an invalid cache runs the provider
 * once and then marks the cache valid, so the provider is expected to assign Value during that
 * call.
 */
using System;

namespace Spreadsheet.MVVM
{
    public class CachedProperty<T>
    {
        private bool _valid;

        private T _cache;

        internal T Value
        {
            get
            {
                if (!_valid)
                {
                    _provider();
                    _valid = true;
                }
                return _cache;
            }

            set
            {
                _cache = value;
                _valid = true;
            }
        }

        private readonly Action _provider;

        internal void Invalidate()
        {
            _valid = false;
        }

        /// <summary>
        /// Marks the cache stale before running the action, so any read of Value inside the action
        /// re-runs the provider.
        /// </summary>
        internal void Invalidate(Action a)
        {
            _valid = false;
            a();
        }


        public CachedProperty(T initialValue, Action provider, bool valid = false)
        {
            _valid = valid;
            _cache = initialValue;
            _provider = provider;
        }
    }
}
