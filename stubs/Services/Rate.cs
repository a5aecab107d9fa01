// Stand-in for the rate-the-app prompt service (Rate), written from the game's callers.

// Counts the moments the game offers; at the promptAfter-th one the prompt would be shown, once.
public class Rate
{
    static readonly Rate instance = new Rate();
    public int promptAfter = 3;
    public int checks;
    public bool promptShown;

    public static Rate getInstance() { return instance; }

    public void checkRate(int level)
    {
        checks++;
        if (checks >= promptAfter) promptShown = true;
    }
}
