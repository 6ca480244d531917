/*
 * Event data carrying one settable string key, given at construction.
 */
using System.Windows;
using System;

namespace MelvoLor
{
    public class TeacherFileSelectedEventArgs : EventArgs
    {
        public TeacherFileSelectedEventArgs(string key)
        {
            Key = key;
        }


        public string Key { get; set; }

       
    }
}
