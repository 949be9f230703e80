// The example host: starts the game's login scene and runs the frame loop.
namespace GameExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Start();
        }
    }
}
