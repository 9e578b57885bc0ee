/*
 * Entry point: Main only constructs Game, which runs the game.
 */
using IxdaTec.Core;

namespace IxdaTec.Ggj;

public static class Program
{
    public static void Main()
    {
        new Game();
    }
}
