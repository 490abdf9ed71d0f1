using System;

namespace GALMEZA.Common.Extends
{
    public class StringEventArgs : EventArgs
    {
        public StringEventArgs(string str)
        {
            String = str;
        }

        public string String { get; set; }
    }
}
