/*
 * Entry point that creates the game and runs its loop until it exits.
 */
using System;

namespace psm_lode
{
    static class Program
    {
        static TordeNo.XNAMain game;

        [STAThread]
        static void Main()
        {
            game = new TordeNo.XNAMain();
            game.Run();
        }
    }
}
