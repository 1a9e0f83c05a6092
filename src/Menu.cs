using Microsoft.Xna.Framework;

namespace FourCube
{
    /// <summary>
    /// The menu. While it is active every cursor stands still.
    /// </summary>
    public class Menu : GameComponent
    {
        public bool active;

        public Menu(Game game)
            : base(game)
        {
        }
    }
}
