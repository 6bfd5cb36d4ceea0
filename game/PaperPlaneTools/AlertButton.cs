/*
 * Immutable pairing of a button title with the action to run, both set only through the
 * constructor.
 */
using System;

namespace PaperPlaneTools
{
    /// <summary>
    /// Button used in NativeAlert instances
    /// </summary>
    public class AlertButton
    {
        public string Title { get; private set; }
        public Action Handler { get; private set; }

        public AlertButton(string title, Action handler)
        {
            Title = title;
            Handler = handler;
        }
    }

}
