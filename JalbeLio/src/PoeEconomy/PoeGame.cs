namespace PoeEconomy
{
    /// <summary>
    /// The game (and realm) whose economy is read.
    /// </summary>
    public enum PoeGame
    {
        Poe1,
        Poe2,
        Poe1Tencent
    }

    public static class PoeGameExtensions
    {
        public static bool IsTencent(this PoeGame game)
        {
            return game == PoeGame.Poe1Tencent;
        }
    }
}
