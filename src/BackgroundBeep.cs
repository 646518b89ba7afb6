/*
 * Beep() only signals an auto-reset event; a background thread started by the static constructor
 * waits on it and plays the tone.
 */
using System;
using System.Threading;

namespace Common {

    public class BackgroundBeep {

        private static Thread beepThread = (new Thread(() => {
            while(true){
                signalBeep.WaitOne();
                Console.Beep(500, 400);
            }
        }, 1));

        private static AutoResetEvent signalBeep = new AutoResetEvent(false);

        static BackgroundBeep() {
            beepThread.IsBackground = true;
            beepThread.Start();
        }

        public static void Beep() {
            // Calls made while a beep plays collapse into one more beep.
            signalBeep.Set();
        }
    }
}
