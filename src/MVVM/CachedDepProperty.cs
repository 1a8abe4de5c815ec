/*
 * Caches one property value with a validity flag and reports changes by passing the property name
 * to a notifier. Reading an invalid value runs the provider, which must store the fresh value
 * through Value or SetValueNoNotify. The getter itself never marks the cache valid.
 */
using System;
using System.Collections.Generic;

namespace Spreadsheet.MVVM
{
    internal class CachedDepProperty<T>
    {
        private bool _valid;
        private Action<string> _notifier;
        private T _cache;

        private string _propName;

        internal T Value
        {
            get
            {
                if (!_valid)
                {
                    _provider?.Invoke();
                }
                return _cache;
            }

            set
            {
                if (SetValueNoNotify(value))
                {
                    _notifier?.Invoke(_propName);
                }
            }
        }

        private readonly Action _provider;

        internal void Invalidate()
        {
            _valid = false;
            _notifier?.Invoke(_propName);
        }

        internal bool SetValueNoNotify(T value)
        {
            // Returns true when the cache was invalid or the value changed. Example: with a valid
            // cache of 5, setting 5 gives false; with an invalid cache of 5, setting 5 gives true.
            bool raiseEvent = !_valid;
            if (!EqualityComparer<T>.Default.Equals(_cache, value))
            {
                _cache = value;
                raiseEvent = true;
            }
            _valid = true;

            return raiseEvent;
        }

        internal CachedDepProperty(
                                    T initialValue,
                                    Action provider,
                                    Action<string> notifier,
                                    string propertyName,
                                    bool valid = false)
        {
            _cache = initialValue;
            _provider = provider;
            _notifier = notifier;
            _propName = propertyName;
            _valid = valid;
        }
    }
}
