/*
 * Creates and runs the noise game, disposing it once Run returns.
 */
namespace RALRORIO.Effects.Noise
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var game = new NoiseGame())
                game.Run();
        }
    }
}
