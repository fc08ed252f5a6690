using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Microsoft.Robotics.Simulation.Engine;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// Speaks the scoreboard's announcements with the machine's speech program (espeak-ng).
    /// Start starts the worker that speaks; Play hands the current Text to it and returns at
    /// once, so the game tick never waits for speech. When announcements come faster than they
    /// can be spoken, the oldest waiting ones are dropped. Without the speech program the
    /// speaker stays silent.
    /// </summary>
    public class RE_Speaker : VisualEntity
    {
        public const string SpeechProgram = "espeak-ng";
        /// <summary>How many announcements may wait to be spoken.</summary>
        public const int MaxWaiting = 3;

        public string Text = "";

        readonly Queue<string> waiting = new Queue<string>();
        Thread worker;
        bool bNoProgram = false;

        /// <summary>Starts the worker that speaks the announcements.</summary>
        public void Start()
        {
            lock (waiting)
            {
                if (worker != null) return;
                worker = new Thread(Speak);
                worker.IsBackground = true;
                worker.Name = "Speaker";
                worker.Start();
            }
        }

        /// <summary>Hands Text to the worker to be spoken.</summary>
        public void Play()
        {
            string text = Text;
            if (string.IsNullOrEmpty(text) || bNoProgram) return;
            lock (waiting)
            {
                while (waiting.Count >= MaxWaiting) waiting.Dequeue();
                waiting.Enqueue(text);
                Monitor.Pulse(waiting);
            }
        }

        void Speak()
        {
            while (true)
            {
                string text;
                lock (waiting)
                {
                    while (waiting.Count == 0) Monitor.Wait(waiting);
                    text = waiting.Dequeue();
                }
                try
                {
                    ProcessStartInfo info = new ProcessStartInfo(SpeechProgram);
                    info.UseShellExecute = false;
                    info.CreateNoWindow = true;
                    info.RedirectStandardInput = true;
                    info.RedirectStandardError = true;
                    using (Process p = Process.Start(info))
                    {
                        // The text goes in through standard input, so no quoting is needed.
                        p.StandardInput.WriteLine(text);
                        p.StandardInput.Close();
                        p.StandardError.ReadToEnd();
                        p.WaitForExit();
                    }
                }
                catch (Win32Exception)
                {
                    bNoProgram = true;
                    lock (waiting) waiting.Clear();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Speaker: " + ex.Message);
                }
            }
        }
    }
}
