// Stand-in for the editing engine's PreTrimActionEventArgs: a finished trim with its two values (new in and out points or a duration).

using System;

namespace SelleVan.Preview.Interface
{
    public class PreTrimActionEventArgs : EventArgs
    {
        public PreTrimActionEventArgs(PreTrimAction preTrimAction, object parameter1, object parameter2)
        {
            PreTrimAction = preTrimAction;
            Parameter1 = parameter1;
            Parameter2 = parameter2;
        }

        public PreTrimAction PreTrimAction { get; private set; }

        public object Parameter1 { get; private set; }

        public object Parameter2 { get; private set; }
    }
}
