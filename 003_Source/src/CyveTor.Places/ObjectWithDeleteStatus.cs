/*
 * Pairs a value of any type with a settable flag that marks it for deletion.
 */
using System;

namespace CyveTor.Places
{
    public class ObjectWithDeleteStatus<T>
    {
        private T _object;
        private bool _delete;

        public T Object { get => _object; set => _object = value; }
        public bool Delete { get => _delete; set => _delete = value; }
    }
}
