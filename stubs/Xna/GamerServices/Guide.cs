// Stand-in for XNA 3.1: Guide; no overlay is shown, every request completes at once.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static Guide()
        {
            SimulateTrialMode = true;
        }

        /// <summary>Stand-in default true (not bought); only a test's own call may change it.</summary>
        public static bool SimulateTrialMode { get; set; }

        /// <summary>True while the title is not bought (see SimulateTrialMode).</summary>
        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>No guide overlay is ever shown.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>Writes title and text to standard error; completes at once with button 0.</summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.Error.WriteLine(title);
            Console.Error.WriteLine(text);
            return GuideAsyncResult.Complete((int?)0, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((GuideAsyncResult)result).Result;
        }

        /// <summary>Completes at once, handing the callback a connected StorageDevice.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideAsyncResult)result).Result;
        }

        /// <summary>
        /// Signs in one local gamer at once: on the first pad (One to Four) without a gamer that
        /// holds Start down, or else on the first pad without a gamer.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            PlayerIndex? pad = null;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (Gamer.SignedInGamers[i] != null)
                    continue;
                if (pad == null)
                    pad = i;
                if (GamePad.GetState(i).IsButtonDown(Buttons.Start))
                {
                    pad = i;
                    break;
                }
            }
            if (pad != null)
                Gamer.SignedInGamers.Add(new SignedInGamer(pad.Value));
        }

        /// <summary>No store here: buys nothing, trial mode stays as it is.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>Stand-in only: signs out the gamer on the pad, if any, and raises SignedInGamer.SignedOut.</summary>
        public static void SimulateSignOut(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
                return;
            Gamer.SignedInGamers.Remove(gamer);
            gamer.IsDisposed = true;
            SignedInGamer.RaiseSignedOut(gamer);
        }
    }
}
