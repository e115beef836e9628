// The console host: plays the engine's part for the game (see README).
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
