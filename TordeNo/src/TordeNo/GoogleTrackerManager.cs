/*
 * Creates the shared tracker at start-up and sends keep-alive messages describing where the player
 * is. Time reaches the tracker through a delegate reading g.tordeNoTime. update reads
 * g.googleTracker, so initialize must run first.
 */
using Snippets;
using Microsoft.Xna.Framework;

namespace TordeNo
{
    class GoogleTrackerManager
    {
        static Snippets.GoogleTracker.GetTimeInMilisFunc getTimeInMilisFunc =
            delegate()
            {
                return g.tordeNoTime.totalMilis;
            };

        public static void initialize()
        {
            g.googleTracker = new Snippets.GoogleTracker(
                XNAMain.getGoogleTrackerID(), "duckman", Snippets.Tools.getGameExtendedVersion(),
                Initialization.isAppExiting, getTimeInMilisFunc);

            g.googleTracker.setDisabled(true);
            g.googleTracker.setUserID(g.anonymousUserId);
            g.googleTracker.trackStart();
        }

        public static void update(bool forceNotify = false)
        {
            // Sends only when the tracker asks for a keep-alive, unless forceNotify requests one
            // now.
            if (g.googleTracker.requiresKeepAlive() || forceNotify)
                googleNotify();
        }

        static void googleNotify()
        {
            // Example: playing world 2, sub-level 3 sends "level 2-3", and the menu sends "menu".
            // Any other status sends its enum name.
            switch (g.status)
            {
                case FSMStatus.FSM_PLAYING:
                    {
                        g.googleTracker.keepAlive(string.Format("level {0}-{1}", g.currentWorld, g.currentSubLevel));
                        break;
                    }
                case FSMStatus.FSM_MENU:
                    {
                        g.googleTracker.keepAlive("menu");
                        break;
                    }
                default:
                    {
                        g.googleTracker.keepAlive(g.status.ToString());
                        break;
                    }
            }
        }
    }
}
