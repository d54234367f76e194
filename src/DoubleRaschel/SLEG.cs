namespace DoubleRaschel
{
    /// <summary>
    /// Slack leg: a LEG whose two ends are placed along the spans of its two cells.
    /// </summary>
    public class SLEG : LEG
    {
        public SLEG_TYPE slt1;
        public SLEG_TYPE slt2;
    }
}
