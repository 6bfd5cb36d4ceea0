/*
 * Wraps Action and Action with one to three arguments in four classes that differ only in argument
 * count. The + and - operators accept a null left side: adding to a null field creates a new
 * instance, and removing from null leaves it null. Invoke calls every joined handler and does
 * nothing when none are joined.
 */
using System;

namespace Welvalin.Shared.Library
{
    /// <summary>
    /// An event that its owner raises with Invoke and others join with += and leave with -=.
    /// </summary>
    public class QAction
    {
        /// <summary>
        /// Null until the first handler joins, and null again after the last one leaves, because
        /// delegate removal returns null once the list is empty.
        /// </summary>
        private Action _action;

        /// <summary>
        /// Returns the instance to store back, so e += h on a null field stores a new QAction. On a
        /// non-null field it returns the same instance, which everything holding it shares.
        /// </summary>
        public static QAction operator +(QAction e, Action handler)
        {
            e = e ?? new QAction();
            e._action += handler;
            return e;
        }

        /// <summary>
        /// Removes the last matching occurrence of the handler. Removing a handler that never
        /// joined leaves the list unchanged, and e is returned even when null.
        /// </summary>
        public static QAction operator -(QAction e, Action handler)
        {
            if (e != null) e._action -= handler;
            return e;
        }

        /// <summary>
        /// Handlers run in the order they joined, and an exception in one stops the rest.
        /// </summary>
        public void Invoke()
        {
            _action?.Invoke();
        }

        /// <summary>
        /// Also true once every handler has left, not only before any has joined.
        /// </summary>
        public bool IsEmpty()
        {
            return _action == null;
        }
    }

    /// <summary>
    /// Same as QAction, passing one argument to each handler.
    /// </summary>
    public class QAction<T1>
    {
        private Action<T1> _action;

        public static QAction<T1> operator +(QAction<T1> e, Action<T1> handler)
        {
            e = e ?? new QAction<T1>();
            e._action += handler;
            return e;
        }

        public static QAction<T1> operator -(QAction<T1> e, Action<T1> handler)
        {
            if (e != null) e._action -= handler;
            return e;
        }

        public void Invoke(T1 arg1)
        {
            _action?.Invoke(arg1);
        }

        public bool IsEmpty()
        {
            return _action == null;
        }
    }

    /// <summary>
    /// Same as QAction, passing two arguments to each handler.
    /// </summary>
    public class QAction<T1, T2>
    {
        private Action<T1, T2> _action;

        public static QAction<T1, T2> operator +(QAction<T1, T2> e, Action<T1, T2> handler)
        {
            e = e ?? new QAction<T1, T2>();
            e._action += handler;
            return e;
        }

        public static QAction<T1, T2> operator -(QAction<T1, T2> e, Action<T1, T2> handler)
        {
            if (e != null) e._action -= handler;
            return e;
        }

        public void Invoke(T1 arg1, T2 arg2)
        {
            _action?.Invoke(arg1, arg2);
        }

        public bool IsEmpty()
        {
            return _action == null;
        }
    }

    /// <summary>
    /// Same as QAction, passing three arguments to each handler.
    /// </summary>
    public class QAction<T1, T2, T3>
    {
        private Action<T1, T2, T3> _action;

        public static QAction<T1, T2, T3> operator +(QAction<T1, T2, T3> e, Action<T1, T2, T3> handler)
        {
            e = e ?? new QAction<T1, T2, T3>();
            e._action += handler;
            return e;
        }

        public static QAction<T1, T2, T3> operator -(QAction<T1, T2, T3> e, Action<T1, T2, T3> handler)
        {
            if (e != null) e._action -= handler;
            return e;
        }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3)
        {
            _action?.Invoke(arg1, arg2, arg3);
        }

        public bool IsEmpty()
        {
            return _action == null;
        }
    }
}
