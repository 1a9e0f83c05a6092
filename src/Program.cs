/*
 * Creates the game, runs it until it exits, then disposes it.
 */
namespace FourCube
{
    public static class Program
    {
        public static void Main()
        {
            using (CubeGame game = new CubeGame())
            {
                game.Run();
            }
        }
    }
}
