using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace IxnoVik.App.Helpers
{
    /// <summary>
    /// Runs a callback once after a number of seconds, unless cancelled first. Timers are named so
    /// that every running timer of a name can be cancelled at once, or replaced by a new one.
    /// </summary>
    public class Timer
    {
        private static readonly List<Timer> Running = new List<Timer>();

        private readonly Action _callback;
        private readonly string _name;
        private bool _cancelled;

        public Timer(Action callback, int seconds, string name, bool replace = false)
        {
            _callback = callback;
            _name = name;

            if (replace)
            {
                Cancel(name);
            }

            lock (Running)
            {
                Running.Add(this);
            }

            Device.StartTimer(TimeSpan.FromSeconds(seconds), OnTick);
        }

        public void Cancel()
        {
            _cancelled = true;
            lock (Running)
            {
                Running.Remove(this);
            }
        }

        public static void Cancel(string name)
        {
            lock (Running)
            {
                foreach (var timer in Running.FindAll(t => t._name == name))
                {
                    timer.Cancel();
                }
            }
        }

        private bool OnTick()
        {
            if (!_cancelled)
            {
                Cancel();
                _callback();
            }

            // Runs once: returning false stops the platform timer.
            return false;
        }
    }
}
