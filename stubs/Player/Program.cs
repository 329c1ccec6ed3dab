// Starts the game and reads one command a line from standard input: show, click, call, type, key, wait, quit.
using var player = new Host.Player();
string line;
while (!player.Quit && (line = Console.ReadLine()) != null)
{
    try
    {
        Console.Write(player.Run(line));
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}
