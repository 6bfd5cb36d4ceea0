/*
 * Callback lists with no argument and with one argument. Each keeps a linked list for call order
 * and a dictionary from delegate to node, so Add and Remove don't scan the list. Call runs the
 * callbacks from first to last in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction
    {
        LinkedList<Action> delegates = new LinkedList<Action>();

        Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

        public void Add(Action rhs)
        {
            // Delegates are equal when their target and method match, so adding the same handler
            // twice keeps a single entry.
            if (lookup.ContainsKey(rhs) == true)
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action rhs)
        {

            LinkedListNode<Action> RunnedNode;

            // A delegate that was never added is ignored.
            if (lookup.TryGetValue(rhs, out RunnedNode) == true)
            {

                lookup.Remove(rhs);
                delegates.Remove(RunnedNode);

            }

        }

        public void Call()
        {
            // Next is read after each call (or before it, if the callback removes itself), so a
            // callback added during Call is appended to the list and still runs in the same pass.
            LinkedListNode<Action> RunnedNode = delegates.First;
            while (RunnedNode != null)
            {
                LinkedListNode<Action> NextNode = RunnedNode.Next;
                RunnedNode.Value();
                RunnedNode = RunnedNode.List != null ? RunnedNode.Next : NextNode;
            }
        }
    }

    public class FastAction<A>
    {
        LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();

        Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();

        public void Add(Action<A> rhs)
        {
            if (lookup.ContainsKey(rhs) == true)
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A> rhs)
        {

            LinkedListNode<Action<A>> RunnedNode;

            if (lookup.TryGetValue(rhs, out RunnedNode) == true)
            {

                lookup.Remove(rhs);
                delegates.Remove(RunnedNode);

            }

        }

        public void Call(A a)
        {
            LinkedListNode<Action<A>> RunnedNode = delegates.First;
            while (RunnedNode != null)
            {
                LinkedListNode<Action<A>> NextNode = RunnedNode.Next;
                RunnedNode.Value(a);
                RunnedNode = RunnedNode.List != null ? RunnedNode.Next : NextNode;
            }
        }
    }
}
